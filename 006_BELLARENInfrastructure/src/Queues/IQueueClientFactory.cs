using System.Threading.Tasks;

namespace BELLAREN.Infrastructure.Queues
{
    /// <summary>
    /// Dostarcza klienta publikującego dla klucza konfiguracji.
    /// </summary>
    public interface IQueueClientFactory
    {
        Task<IQueuePublisherClient> GetPublisherClient(string key);
    }
}
