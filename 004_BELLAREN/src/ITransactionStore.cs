/*
 * Stores coordinator transactions asynchronously. Persist and delete return a bool, and reads
 * return either all transactions or one by id, including a variant for transactions whose commands
 * are still in progress.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using BELLAREN.AppCommon.Transactions.Coordinator;

internal interface ITransactionStore
{
    Task<bool> Persist(Transaction transaction);
    Task<ReadOnlyCollection<Transaction>> GetAll();
    Task<Transaction> GetTransaction(string transactionId);
    Task<Transaction> GetWithCommandsInProgressOrFail(string transactionId);
    Task<bool> Delete(string transactionId);
}
