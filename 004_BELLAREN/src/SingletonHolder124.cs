using BELLAREN.AppCommon.Transactions.Common;

/// <summary>
/// UzytkownikId of a logged transaction command (<see cref="TransactionContextValues2"/>).
/// </summary>
internal static class SingletonHolder124
{
    public static string Invoke(CommandTransactionLog command)
    {
        return command?.UzytkownikId;
    }
}
