/// <summary>
/// Message of a rollback whose transaction is not in the store (<see cref="RollbackTransactionHandler"/>).
/// </summary>
internal static class SingletonHolder113
{
    public static string Invoke()
    {
        return "Transaction not exists";
    }
}
