/*
 * Registers transactional domain types, either as a generic argument or as a runtime Type, and
 * offers an asynchronous Dump of them.
 */
using BELLAREN.Data.Core;
using System;
using System.Threading.Tasks;

namespace BELLAREN.Data.Transaction
{
    public interface ITransactionDomainsLog
    {
        void Register<TTransactionalDomain>() where TTransactionalDomain : class, ITransactionalDomain;
        void Register(Type TransactionalDomainType);

        Task Dump();
    }
}
