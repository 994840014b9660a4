using BELLAREN.AppCommon.Transactions.Common;

/// <summary>
/// TransactionOwner of a logged transaction command (<see cref="TransactionContextValues2"/>).
/// </summary>
internal static class SingletonHolder121
{
    public static string Invoke(CommandTransactionLog command)
    {
        return command?.TransactionOwner;
    }
}
