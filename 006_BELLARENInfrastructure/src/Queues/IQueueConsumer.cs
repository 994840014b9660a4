using System.Threading.Tasks;

namespace BELLAREN.Infrastructure.Queues
{
    /// <summary>
    /// Odbiorca przyłączany do kolejki.
    /// </summary>
    public interface IQueueConsumer<T> where T : class
    {
        Task AttachToQueue(IQueue<T> queue);
    }
}
