using BELLAREN.Infrastructure.Transactions;

namespace BELLAREN.Data.Consts
{
    /// <summary>
    /// Values of the transaction command (TRC) under which a replayed command is committed or
    /// rolled back; the same values the coordinator sends (TransactionCommandTypes).
    /// </summary>
    public static class TransactionCommands
    {
        public const string Commit = TransactionCommandTypes.Commit;
        public const string Rollback = TransactionCommandTypes.Rollback;
    }
}
