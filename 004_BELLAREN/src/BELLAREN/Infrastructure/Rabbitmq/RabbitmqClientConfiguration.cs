/*
 * Plain settings holders: a queue entry names its connection by ConnectionKey and carries the
 * resolved Connection, whose Connection string the clients open, while Configuration names the
 * queue or exchange.
 */
using BELLAREN.Infrastructure.Queues;

namespace BELLAREN.Infrastructure.Rabbitmq
{
    public class RabbitmqQueueConfiguration : IQueueClientConfiguration
    {
        public string Key { get; set; }
        public string ConnectionKey { get; set; }
        public IQueueConnectionClientConfiguration Connection { get; set; }
        public string Configuration { get; set; }
    }

    public class RabbitmqQueueConnectionConfiguration : IQueueConnectionClientConfiguration
    {
        public string Key { get; set; }
        public string Connection { get; set; }
        public string Configuration { get; set; }
    }
}
