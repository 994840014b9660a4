using System;
using System.Threading;
using System.Threading.Tasks;

namespace BELLAREN.Infrastructure.Queues
{
    /// <summary>
    /// Kolejka z obsługą wpisów przez zarejestrowaną procedurę.
    /// </summary>
    public interface IQueue<T> where T : class
    {
        Task<string> EnqueueAsync(T data);

        Task StartWorkingAsync(Func<IQueueEntry<T>, CancellationToken, Task> handler, bool autoComplete = false, CancellationToken cancellationToken = default);
    }
}
