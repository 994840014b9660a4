namespace BELLAREN.Infrastructure.CommandGateway
{
    /// <summary>
    /// Rodzaj kanału.
    /// </summary>
    public enum ChannelDescriptorType
    {
        /// <summary>
        /// Kanał typu kolejka.
        /// </summary>
        QUEUE,

        /// <summary>
        /// Kanał typu Http.
        /// </summary>
        HTTP,

        /// <summary>
        /// Kanał bezpośredni - in-process.
        /// </summary>
        INPROC,

        /// <summary>
        /// Nazwy używane w kodzie bramki (te same wartości co wyżej).
        /// </summary>
        Queue = QUEUE,
        Http = HTTP,
        LocalService = INPROC
    }
}
