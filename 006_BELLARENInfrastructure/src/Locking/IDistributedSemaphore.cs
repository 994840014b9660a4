using System;
using System.Threading;
using System.Threading.Tasks;

namespace BELLAREN.Infrastructure.Locking
{
    /// <summary>
    /// Semafor rozproszony.
    /// </summary>
    public interface IDistributedSemaphore
    {
        Task<bool> TryAcquire(TimeSpan? timeout = null, int maxCount = 1, CancellationToken cancellationToken = default);

        Task Release();

        Task<bool> IsAcquired();
    }
}
