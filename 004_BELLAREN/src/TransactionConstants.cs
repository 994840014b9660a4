using System;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Transactions;

/// <summary>
/// Context keys of a transaction; the keys CommandContext reads (TID, TRQ, TRO, TRD, TRT, TRC).
/// </summary>
internal static class context
{
    public const string TransactionId = "TID";
    public const string TransactionGroup = "TRQ";
    public const string TransactionTimeoutSeconds = "TRT";
    public const string TransactionDate = "TRD";
    public const string TransactionOwner = "TRO";
    public const string HostName = "TRO";
    public const string TransactionCreated = "TRCREATED";
    public const string Lock = "TRLOCK";
    public const string UserMessages = "USERMESSAGES";
    public const string SessionIdentifier = "SESSIONID";
}

/// <summary>
/// Formats of transaction values; DateTime is the one CommandContext parses.
/// </summary>
internal static class dataFormats
{
    public const string Guid = "D";
    public const string DateTime = "yyyyMMdd_HHmmss";
}

/// <summary>
/// Parts of the transaction log builder's logger name.
/// </summary>
internal static class command
{
    public const string Commands = "Commands";
    public const string CommandTransactionConmmon = ".Transaction";
    public const string Common = ".Common";
    public const string Heartbeat = ".Heartbeat";
}

internal static class commands
{
    /// <summary>
    /// The name under which ServiceStartupModule registers the heartbeat message gateway.
    /// </summary>
    public static string HeartbeatMessageGateway => StringTable.GetString(32391);
}

internal static class log
{
    public const string MessageDispatchFailed = "Message dispatch failed";
    public const string RetrieveServiceUrlFailed = "Retrieve service url failed for service {0}";
}

internal static class TransactionLogHeaders
{
    public const string COMMIT = TransactionCommandTypes.Commit;
}

internal static class ContextKeys
{
    /// <summary>
    /// The transaction command (TRC) of the context.
    /// </summary>
    public const string Transaction = "TRC";
}

internal static class ContextValuesNames
{
    public const string UserName = "TRO";
    public const string QueueId = "TRQ";
}

internal static class TransactionTypeExtensions
{
    /// <summary>
    /// Description of the automatic transaction begun around a command of the given type.
    /// </summary>
    public static string GetTransactionLevel(this Type commandType) => commandType.FullName;
}
