using BELLAREN.AppCommon.Transactions.Common;

/// <summary>
/// TransactionId of a logged transaction command (<see cref="TransactionContextValues2"/>).
/// </summary>
internal static class SingletonHolder118
{
    public static string Invoke(CommandTransactionLog command)
    {
        return command?.TransactionId;
    }
}
