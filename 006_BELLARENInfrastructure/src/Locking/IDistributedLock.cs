using System;
using System.Threading;
using System.Threading.Tasks;

namespace BELLAREN.Infrastructure.Locking
{
    /// <summary>
    /// Blokada rozproszona.
    /// </summary>
    public interface IDistributedLock
    {
        Task<bool> TryAcquire(TimeSpan? timeout = null, CancellationToken cancellationToken = default);

        Task Release();

        Task<bool> IsAcquired();
    }
}
