/*
 * Collects distinct registered domain types and, on Dump, passes them as a list to
 * ITransactionLog.RegisterDomain. The HashSet ignores repeated registrations, and nothing here
 * empties it, so each Dump sends every type registered so far.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BELLAREN.AppCommon.Transactions;
using BELLAREN.Data.Transaction;

internal class TransactionDomainsLog: ITransactionDomainsLog
{
    private readonly ITransactionLog _transactionLog;
    private HashSet<Type> _types = new HashSet<Type>();

    public TransactionDomainsLog(ITransactionLog transactionLog)
    {
        _transactionLog = transactionLog;
    }

    public void Register<TTransactionalDomain>() where TTransactionalDomain: class, BELLAREN.Data.Core.ITransactionalDomain
    {
        _types.Add(typeof(TTransactionalDomain));            
    }

    public void Register(Type type)
    {
        _types.Add(type);
    }

    IList<Type> GetDomains()
    {
        return _types.ToList();
    }

    public Task Dump()
    {
        return _transactionLog.RegisterDomain(GetDomains());
    }

}
