namespace BELLAREN.Infrastructure
{
    /// <summary>
    /// Źródła wykonania akcji
    /// </summary>
    public enum ActionSource : byte
    {
        /// <summary>
        /// Nieznane
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Żądanie HTTP.
        /// </summary>
        Http = 1,

        /// <summary>
        /// Wiadomość z kolejki wiadomości.
        /// </summary>
        Message = 2,

        /// <summary>
        /// Value 128 sits in the high bit of a byte, apart from the sequential values above.
        /// </summary>
        Transaction = 128
    }
}
