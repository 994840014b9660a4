/*
 * Keeps transactions in memory for the process, in a concurrent dictionary keyed by TransactionId.
 * Every method finishes synchronously and returns an already completed task. Contents last only as
 * long as the instance, and Dispose empties them.
 */
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using BELLAREN.AppCommon.Transactions.Coordinator;

internal class InMemoryTransactionStore : ITransactionStore,
                                          System.IDisposable
{
    public System.Threading.Tasks.Task<bool> Persist(BELLAREN.AppCommon.Transactions.Coordinator.Transaction transaction)
    {
        // Persist only inserts: a null transaction, a blank id or an id already stored all return
        // false, and the stored entry is not replaced.
        if (!string.IsNullOrWhiteSpace(transaction?.TransactionId))
        {
            return System.Threading.Tasks.Task.FromResult(_transactions.TryAdd(transaction.TransactionId, transaction));
        }
        return System.Threading.Tasks.Task.FromResult(false);
    }
    public System.Threading.Tasks.Task<System.Collections.ObjectModel.ReadOnlyCollection<BELLAREN.AppCommon.Transactions.Coordinator.Transaction>> GetAll()
    {
        // Returns a snapshot copy, so a caller such as the expiration loop can enumerate it while
        // other threads add or remove entries.
        return System.Threading.Tasks.Task.FromResult(_transactions.Values.ToList().AsReadOnly());
    }
    public System.Threading.Tasks.Task<BELLAREN.AppCommon.Transactions.Coordinator.Transaction> GetTransaction(string key)
    {
        // A null key makes TryGetValue throw. GetWithCommandsInProgressOrFail screens out blank
        // ids before calling here.
        if (_transactions.TryGetValue(key, out var transaction))
        {
            return System.Threading.Tasks.Task.FromResult(transaction);
        }

        return System.Threading.Tasks.Task.FromResult((BELLAREN.AppCommon.Transactions.Coordinator.Transaction)null);
    }
    /// <summary>
    /// The stored transaction, or null when there is none under the id (the caller fails then).
    /// </summary>
    public System.Threading.Tasks.Task<BELLAREN.AppCommon.Transactions.Coordinator.Transaction> GetWithCommandsInProgressOrFail(string transactionId)
    {
        // Whitespace ids count as missing and are never looked up.
        return string.IsNullOrWhiteSpace(transactionId) ? System.Threading.Tasks.Task.FromResult((BELLAREN.AppCommon.Transactions.Coordinator.Transaction)null) : GetTransaction(transactionId);
    }

    public System.Threading.Tasks.Task<bool> Delete(string transactionId)
    {
        // Returns false when no entry has the id. A null id throws from TryRemove.
        return System.Threading.Tasks.Task.FromResult(_transactions.TryRemove(transactionId, out BELLAREN.AppCommon.Transactions.Coordinator.Transaction _));
    }

    public void Dispose()
    {
        _transactions.Clear();
    }

    private readonly ConcurrentDictionary<string, Transaction> _transactions = new ConcurrentDictionary<string, Transaction>();
}
