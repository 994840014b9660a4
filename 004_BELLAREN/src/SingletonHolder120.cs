using BELLAREN.AppCommon.Transactions.Common;

/// <summary>
/// TransactionTimeout of a logged transaction command (<see cref="TransactionContextValues2"/>).
/// </summary>
internal static class SingletonHolder120
{
    public static string Invoke(CommandTransactionLog command)
    {
        return command?.TransactionTimeout;
    }
}
