/*
 * String constants naming the two transaction commands, commit and rollback.
 */
namespace BELLAREN.Infrastructure.Transactions
{
    public class TransactionCommandTypes
    {
        public const string Commit = "COMMIT";
        public const string Rollback = "ROLLBACK";
    }
}
