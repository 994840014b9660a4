using BELLAREN.Infrastructure.Queues;

namespace BELLAREN.Infrastructure.Add.Messaging
{
    /// <summary>
    /// Nazwy atrybutów odebranej wiadomości używane przez odbiorców.
    /// </summary>
    public static class MessagingHeader
    {
        /// <summary>
        /// Typ treści wiadomości; po nim wybierany jest serializator.
        /// </summary>
        public const string Formatter = QueueAttributes.MessageContentType;
    }
}
