/*
 * Connection settings for a queue client, held as two strings.
 */
namespace BELLAREN.Infrastructure.Queues
{
    public interface IQueueConnectionClientConfiguration
    {
        string Connection { get; }

        string Configuration { get; }
    }
}
