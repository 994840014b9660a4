/*
 * Creates ScopedDbTransaction instances that differ only in isolation level, all sharing the one
 * TransactionCallbacks and domain log given to the factory. The scope option is read once, at
 * construction. It stays Required, the enum's default value, unless the setting
 * Audit_TransactionBehavior equals suppress ignoring case and surrounding spaces; in that case
 * every transaction runs with Suppress.
 */
using System;
using System.Transactions;
using BELLAREN.AppCommon.Transactions;
using BELLAREN.Data.Core;
using BELLAREN.Data.Transaction;
using BELLAREN.Infrastructure.Configuration;

internal class DbTransactionFactory : IDbTransactionFactory
{
    private readonly TransactionCallbacks _assignableDbTransaction;
    private readonly ITransactionDomainsLog _transactionDomainsLog;
    private TransactionScopeOption _transactionScopeOption;

    public DbTransactionFactory(TransactionCallbacks assignableDbTransaction, ITransactionDomainsLog transactionDomainsLog, IServiceConfiguration serviceConfiguration)
	{
		_assignableDbTransaction = assignableDbTransaction ?? throw new ArgumentNullException(nameof(assignableDbTransaction));
		_transactionDomainsLog = transactionDomainsLog;
		// A missing setting or value makes the left side null and leaves Required in place; a null
		// serviceConfiguration throws NullReferenceException here.
		if (serviceConfiguration.GetSettingSync("Audit_TransactionBehavior")?.GetValue()?.ToLower()?.Trim() == "suppress")
		{
			_transactionScopeOption = TransactionScopeOption.Suppress;
		}
	}

	public IDbTransaction Create()
	{
		return new ScopedDbTransaction(_assignableDbTransaction, IsolationLevel.ReadCommitted, _transactionDomainsLog, _transactionScopeOption);
	}

	public IDbTransaction CreateReadUncommitted()
	{
		return new ScopedDbTransaction(_assignableDbTransaction, IsolationLevel.ReadUncommitted, _transactionDomainsLog, _transactionScopeOption);
	}

	public IDbTransaction CreateRepeatableRead()
	{
		return new ScopedDbTransaction(_assignableDbTransaction, System.Transactions.IsolationLevel.RepeatableRead, _transactionDomainsLog, _transactionScopeOption);
	}

	public IDbTransaction CreateSerializable()
	{
		return new ScopedDbTransaction(_assignableDbTransaction, System.Transactions.IsolationLevel.Serializable, _transactionDomainsLog, _transactionScopeOption);
	}
}
