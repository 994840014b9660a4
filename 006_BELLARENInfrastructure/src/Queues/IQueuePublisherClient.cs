using System.Collections.Generic;
using System.Threading.Tasks;

namespace BELLAREN.Infrastructure.Queues
{
    /// <summary>
    /// Klient publikujący do kolejki.
    /// </summary>
    public interface IQueuePublisherClient
    {
        Task Initialize(IQueueClientConfiguration configuration);

        Task Send(string key, byte[] body, IReadOnlyDictionary<string, string> headers);
    }
}
