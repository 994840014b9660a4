/*
 * Constant header keys for command, PodmiotId, user, API and transaction metadata. Because they
 * are const, their values are compiled into each caller, so changing one requires rebuilding the
 * callers.
 */
namespace BELLAREN.Infrastructure
{
    /// <summary>
    /// Nazwy nagłówków komend
    /// </summary>
    public static class HeadersNames
    {
        public const string CommandId = "CID";

        public const string PodmiotId = "PID";

        public const string TransactionId = "TID";

        public const string TransactionDate = "TDT";

        public const string TransactionTimeout = "TTT";

        public const string TransactionOwner = "TOW";

        /// <summary>
        /// A custom DateTime pattern, not a header key: 24-hour clock with no separators, giving 14
        /// digits.
        /// </summary>
        public const string TransactionDateFormat = "yyyyMMddHHmmss";

        public const string TransactionCommand = "TCD";

        public const string TransactionQueue = "TQ";

        public const string UzytkownikId = "UID";

        public const string CommandType = "CT";

        public const string ApiKey = "API-KEY";

        public const string ApiUserId = "API-UID";
    }
}
