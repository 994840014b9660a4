namespace BELLAREN.AppCommon.Transactions.Coordinator;

/// <summary>
/// Setting keys of the transaction coordinator.
/// </summary>
internal static class Constants
{
    /// <summary>
    /// Seconds after which a transaction that was begun but never committed or rolled back expires.
    /// </summary>
    public const string rc_Settings_ExpiresNotStartedTransactionsIntervalAfterSeconds = "rc_Settings_ExpiresNotStartedTransactionsIntervalAfterSeconds";
}
