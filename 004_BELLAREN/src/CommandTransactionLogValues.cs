using BELLAREN.AppCommon.Transactions.Common;

/// <summary>
/// Values of a logged transaction command (<see cref="TransactionLogContextValues"/>).
/// </summary>
internal static class CommandTransactionLogValues
{
    public static string TransactionId(CommandTransactionLog command)
    {
        return command?.TransactionId;
    }

    public static string TransactionDate(CommandTransactionLog command)
    {
        return command?.TransactionDate;
    }

    public static string TransactionTimeout(CommandTransactionLog command)
    {
        return command?.TransactionTimeout;
    }

    public static string TransactionOwner(CommandTransactionLog command)
    {
        return command?.TransactionOwner;
    }

    public static string TransactionQueue(CommandTransactionLog command)
    {
        return command?.TransactionQueue;
    }

    public static string PodmiotId(CommandTransactionLog command)
    {
        return command?.PodmiotId;
    }

    public static string UzytkownikId(CommandTransactionLog command)
    {
        return command?.UzytkownikId;
    }

    public static string CommandId(CommandTransactionLog command)
    {
        return command?.CommandId;
    }
}
