using BELLAREN.AppCommon.Transactions.Common;

/// <summary>
/// PodmiotId of a logged transaction command (<see cref="TransactionContextValues2"/>).
/// </summary>
internal static class SingletonHolder123
{
    public static string Invoke(CommandTransactionLog command)
    {
        return command?.PodmiotId;
    }
}
