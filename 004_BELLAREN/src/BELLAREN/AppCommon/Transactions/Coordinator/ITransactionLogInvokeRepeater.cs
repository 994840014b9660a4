/*
 * Adds a log object together with its transaction data and command type, returning a bool.
 */
namespace BELLAREN.AppCommon.Transactions.Coordinator
{
    public interface ITransactionLogInvokeRepeater
    {
        bool Add(object log, ITransactionBase transactionBase, string commandType);
    }
}
