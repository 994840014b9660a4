using BELLAREN.AppCommon.Transactions.Common;

/// <summary>
/// TransactionDate of a logged transaction command (<see cref="TransactionContextValues2"/>).
/// </summary>
internal static class SingletonHolder119
{
    public static string Invoke(CommandTransactionLog command)
    {
        return command?.TransactionDate;
    }
}
