using System;
using System.Threading.Tasks;

namespace BELLAREN.Infrastructure.Queues
{
    /// <summary>
    /// Klient subskrybujący kolejkę.
    /// </summary>
    public interface IQueueSubscriberClient
    {
        Task Initialize(IQueueClientConfiguration configuration);

        Task Subscribe(Func<IQueueMessageContext, Task> onMessage);
    }
}
