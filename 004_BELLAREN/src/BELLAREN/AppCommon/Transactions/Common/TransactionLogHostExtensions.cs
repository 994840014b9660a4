namespace BELLAREN.AppCommon.Transactions.Common
{
    /// <summary>
    /// The host recorded in a transaction log entry.
    /// </summary>
    public static class TransactionLogHostExtensions
    {
        public static string GetHostFromCommandOrMessageTransactionLog(this CommandTransactionLog log) => log?.Host;

        public static string GetHostFromCommandOrMessageTransactionLog(this MessageTransactionLog log) => log?.Host;

        public static string GetHostFromCommandOrMessageTransactionLog(this RepositoriesTransactionLog log) => log?.Host;
    }
}
