/*
 * Queue client settings: a connection configuration plus a configuration string.
 */
namespace BELLAREN.Infrastructure.Queues

{
    public interface IQueueClientConfiguration
    {
        IQueueConnectionClientConfiguration Connection { get; }

        string Configuration { get; }
    }
}
