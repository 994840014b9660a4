using BELLAREN.AppCommon.Transactions.Common;

/// <summary>
/// TransactionQueue of a logged transaction command (<see cref="TransactionContextValues2"/>).
/// </summary>
internal static class SingletonHolder122
{
    public static string Invoke(CommandTransactionLog command)
    {
        return command?.TransactionQueue;
    }
}
