using BELLAREN.AppCommon.Transactions.Common;

/// <summary>
/// CommandId of a logged transaction command (<see cref="TransactionContextValues2"/>).
/// </summary>
internal static class SingletonHolder125
{
    public static string Invoke(CommandTransactionLog command)
    {
        return command?.CommandId;
    }
}
