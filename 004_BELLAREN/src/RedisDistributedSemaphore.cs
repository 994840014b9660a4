/*
 * Wraps a Medallion Redis semaphore behind IDistributedSemaphore. Settings come from
 * SetConfiguration, and each TryAcquire builds a semaphore for the configured name and tries to
 * take one slot. Release or DisposeAsync returns the slot. Unlike the lock, the semaphore object
 * is rebuilt on every acquire, so its slot count can differ between calls.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.Locking;
using BELLAREN.Infrastructure.Redis;

internal class RedisDistributedSemaphore : IDistributedSemaphore, IAsyncDisposable, IConfigurable
{
    private readonly IRedisMultiplexerFactory _multiplexerFactory;
    private readonly IDistributedLockProvider _semaphore;
    private LockSettings? _configuration;
    private Medallion.Threading.IDistributedSemaphore? _redisLock;
    private Medallion.Threading.IDistributedSynchronizationHandle? _handle;

    public RedisDistributedSemaphore(IRedisMultiplexerFactory multiplexerFactory, IDistributedLockProvider semaphore)
    {
        _multiplexerFactory = multiplexerFactory;
        _semaphore = semaphore;
    }

    public void SetConfiguration(LockSettings configuration)
    {
        _configuration = configuration;
    }

    public async Task<bool> TryAcquire(TimeSpan? timeout = null, int maxCount = 1, CancellationToken cancellationToken = default)
    {
        // A handle that is still held and not lost makes a second acquire throw.
        if (IsLost())
        {
            throw new InvalidOperationException("Distributed semaphore is in invalid state");
        }

        // Replaces any earlier semaphore object; a multiplexer request and a new semaphore are
        // made on every call.
        _redisLock = await GetOrCreateDistributedLock(maxCount);
        _handle = await _redisLock.TryAcquireAsync(timeout ?? TimeSpan.Zero, cancellationToken);
        return IsLost();
    }

    private async Task<Medallion.Threading.IDistributedSemaphore> GetOrCreateDistributedLock(int maxCount)
    {
        var multiplexer = await _multiplexerFactory.GetMultiplexer(_configuration!.Configuration!);
        return _semaphore.CreateSemaphore(
            _configuration.LockName!,
            GetMaxConnectionsCount(maxCount),
            multiplexer.GetDatabase());
    }

    public async Task Release()
    {
        if (_handle != null)
        {
            await _handle.DisposeAsync();
            _handle = null;
        }
    }

    public Task<bool> IsAcquired()
    {
        return Task.FromResult(IsLost());
    }

    private bool IsLost()
    {
        // Same rule as the lock: true only while a handle exists and its lost token is
        // uncancelled.
        return _handle?.HandleLostToken.IsCancellationRequested == false;
    }

    private int GetMaxConnectionsCount(int defaultValue)
    {
        var configured = _configuration!.MaxConnectionsCount;
        // The configured MaxConnectionsCount wins over the argument. Configured 3 with maxCount 1
        // gives 3, and configured null with maxCount 5 gives 5.
        return configured ?? defaultValue;
    }

    #region Dispose pattern

    public async ValueTask DisposeAsync()
    {
        await DisposeAsyncCore().ConfigureAwait(false);

        GC.SuppressFinalize(this);
    }

    protected virtual async ValueTask DisposeAsyncCore()
    {
        if (_handle != null)
        {
            // Disposing the handle frees the slot for other holders.
            await _handle.DisposeAsync().ConfigureAwait(false);
            _handle = null;
        }

        _redisLock = null;
    }
    #endregion
}
