namespace BELLAREN.Infrastructure.Queues
{
    /// <summary>
    /// Nazwy atrybutów odebranej wiadomości (IQueueMessageContext.GetValue).
    /// </summary>
    public static class QueueAttributes
    {
        public const string ExchangeName = "ExchangeName";
        public const string QueueName = "QueueName";
        public const string RoutingKey = "RoutingKey";
        public const string ConsumerTag = "ConsumerTag";
        public const string MessageContentType = "MessageContentType";
    }
}
