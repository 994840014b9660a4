/*
 * Sends a whole transaction for a given command type, or resends one transaction entry, both
 * asynchronously.
 */
using System.Threading.Tasks;

namespace BELLAREN.AppCommon.Transactions.Coordinator
{
    public interface ITransactionLogInvoker
    {
        Task Resend(TransactionEntry transactionEntry);
        Task Send(Transaction transaction, string commandType);
    }
}
