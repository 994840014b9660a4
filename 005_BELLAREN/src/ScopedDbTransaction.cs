/*
 * Wraps a unit of work in a System.Transactions scope and runs registered callbacks around it.
 * Callers chain BeforeCommit, AfterCommit and Rollback registrations, then call Commit once.
 * Before-commit callbacks run inside the scope, while after-commit and rollback callbacks are
 * handed to the shared TransactionCallbacks. Only a commit that finds no ambient transaction
 * afterwards, the outermost one, runs and clears the shared callbacks, so nested transactions
 * defer theirs to it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Transactions;
using BELLAREN.AppCommon.Transactions;
using BELLAREN.Data.Core;
using BELLAREN.Data.Transaction;
using BELLAREN.Infrastructure.Logging;

internal class ScopedDbTransaction : IDbTransaction
{
	private readonly TransactionCallbacks _assignableDbTransaction;
    private readonly ITransactionDomainsLog _transactionDomainsLog;
    private readonly TransactionScopeOption _transactionScopeOption;
    private bool _transactionCompleted; 
	private bool _scopeCompleted;
	private IList<Func<Task>> _beforeCommitList = new List<Func<Task>>();
	private IList<Func<Task>> _afterCommitList = new List<Func<Task>>();
	private IList<Func<Task>> _rollbackList = new List<Func<Task>>();
	private IsolationLevel _isolationLevel = IsolationLevel.ReadCommitted;
	
	public ScopedDbTransaction(TransactionCallbacks assignableDbTransaction, IsolationLevel isolationLevel, ITransactionDomainsLog transactionDomainsLog, TransactionScopeOption transactionScopeOption = TransactionScopeOption.Required)
	{
		_assignableDbTransaction = assignableDbTransaction;
		_isolationLevel = isolationLevel;
		_transactionDomainsLog = transactionDomainsLog;
		_transactionScopeOption = transactionScopeOption;
	}
	
	public IDbTransaction BeforeCommit(Func<Task> func)
	{
		_beforeCommitList.Add(func);
        return this;
	}

	public IDbTransaction AfterCommit(Func<Task> func)
	{
		_afterCommitList.Add(func);
        return this;
	}

	public async Task Commit()
	{
		// The finally block sets this flag whether the commit succeeded or failed, so any second
		// Commit throws.
		if (_transactionCompleted)
			throw new Exception("Transaction has been already commited");

		var transactionOptions = new TransactionOptions
		{
			IsolationLevel = _isolationLevel,
			Timeout = TransactionManager.MaximumTimeout
		};

		try
		{
			try
			{
				using (var scope = new TransactionScope(_transactionScopeOption, transactionOptions, TransactionScopeAsyncFlowOption.Enabled))
				{
					// Runs with throwException true, so the first failing callback abandons the
					// rest and the scope is disposed without Complete, which aborts it.
					await ProcessesPipeLine(_beforeCommitList, true);
					scope.Complete();
				}
				// Set only once the scope's disposal has committed; an abort or timeout there
				// throws first.
				_scopeCompleted = true;
			}
			catch (Exception)
			{
				_assignableDbTransaction.AddRollback(_rollbackList);
				if (System.Transactions.Transaction.Current == null)
				{
					// Errors from rollback callbacks are swallowed, so the original exception is
					// the one rethrown.
					await ProcessesPipeLine(_assignableDbTransaction.GetRollback());
					_assignableDbTransaction.Clear();
				}
				throw;
			}
		}
		finally
		{
			_transactionCompleted = true;
			if (_scopeCompleted)
			{
				// Rollback callbacks are merged too, so an enclosing transaction that later fails
				// can still run them; Clear below discards them once the outermost commit has
				// succeeded.
				_assignableDbTransaction.AddAfterCommit(_afterCommitList);
                _assignableDbTransaction.AddRollback(_rollbackList);
                if (System.Transactions.Transaction.Current == null)
				{
					await ProcessesPipeLine(_assignableDbTransaction.GetAfterCommit());
					_assignableDbTransaction.Clear();
				}
				await DumpDomains();
			}
		}
	}

	private Task DumpDomains()
	{
		return _transactionDomainsLog.Dump();
	}

    public async Task Rollback()
    {
	    await ProcessesPipeLine(_rollbackList);
	}

	public IDbTransaction Rollback(Func<Task> func)
	{
        _rollbackList.Add(func);
        return this;
	}

	private async Task ProcessesPipeLine(System.Collections.Generic.IList<Func<Task>> before, bool throwException = false)
	{
		// Reads the head of the live list on each pass and removes it after running it. Callbacks
		// appended while the pipeline runs are therefore also executed, and the list ends empty.
		// When a failure is rethrown, the failing callback and the later ones stay in the list.
		while (before != null && before.Count > 0)
		{
			var current = before[0];
			try
			{
				await current();
			}
			catch
			{
				if (throwException)
					throw;
			}
			before.Remove(current);
		}
	}
}
