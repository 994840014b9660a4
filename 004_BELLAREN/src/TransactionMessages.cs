/// <summary>
/// Message of a rollback whose transaction is not in the store (<see cref="RollbackTransactionHandler"/>).
/// </summary>
internal static class TransactionMessages
{
    public static string NotExists()
    {
        return "Transaction not exists";
    }
}
