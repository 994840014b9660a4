/*
 * Lifecycle states of a transaction with explicit numeric values, where each finished state
 * follows the in-progress state of the same name.
 */
namespace BELLAREN.AppCommon.Transactions.Coordinator
{
    public enum TransactionState
    {
        NEW = 0,
        COMMITTING = 1,
        COMMITTED = 2,
        ROLLBACKING = 3,
        ROLLBACKED = 4,
        EXPIRING = 5,
        EXPIRED = 6
    }
}
