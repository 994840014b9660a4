/*
 * Wraps a Medallion Redis lock behind IDistributedLock. SetConfiguration must run before the first
 * TryAcquire, which builds the underlying lock from a multiplexer for those settings and caches
 * it. Each acquire stores the returned handle, and Release or DisposeAsync disposes and clears it
 * so the instance can acquire again.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.Locking;
using BELLAREN.Infrastructure.Redis;

internal class RedisDistributedLock : IDistributedLock, IAsyncDisposable, IConfigurable
{
    private readonly IRedisMultiplexerFactory _multiplexerFactory;
    private readonly IDistributedLockProvider _createLock;
    private LockSettings? _configuration;
    private Medallion.Threading.IDistributedLock? _lock;
    private Medallion.Threading.IDistributedSynchronizationHandle? _handle;

    public RedisDistributedLock(
        IRedisMultiplexerFactory multiplexerFactory,
        IDistributedLockProvider createLock)
    {
        _multiplexerFactory = multiplexerFactory;
        _createLock = createLock;
    }

    public void SetConfiguration(LockSettings configuration)
    {
        _configuration = configuration;
    }

    public async Task<bool> TryAcquire(TimeSpan? timeout = null, CancellationToken cancellationToken = default)
    {
        // IsLost is true while a live handle is held, so acquiring again while holding the lock
        // throws.
        if (IsLost())
        {
            throw new InvalidOperationException("Distributed lock is in invalid state");
        }

        var internalLock = await GetOrCreateDistributedLock();
        // A null timeout becomes zero, meaning one attempt without waiting; the library returns
        // null when the lock is taken elsewhere, which makes the result false.
        _handle = await internalLock.TryAcquireAsync(timeout ?? TimeSpan.Zero, cancellationToken);
        return IsLost();
    }

    private async Task<Medallion.Threading.IDistributedLock> GetOrCreateDistributedLock()
    {
        // Cached after first creation, so later SetConfiguration calls do not change which lock is
        // used until disposal.
        if (_lock != null)
        {
            return _lock;
        }
        var multiplexer = await _multiplexerFactory.GetMultiplexer(_configuration!.Configuration!);
        _lock = _createLock.CreateLock(_configuration!.LockName!, multiplexer.GetDatabase());
        return _lock;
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
        // True only for a held handle whose HandleLostToken is not cancelled; no handle or a lost
        // handle gives false.
        return _handle?.HandleLostToken.IsCancellationRequested == false;
    }

    public async ValueTask DisposeAsync()
    {
        await DisposeAsyncCore().ConfigureAwait(false);

        GC.SuppressFinalize(this);
    }

    protected virtual async ValueTask DisposeAsyncCore()
    {
        if (_handle != null)
        {
            await _handle.DisposeAsync().ConfigureAwait(false);
            _handle = null;
        }
        
        _lock = null;
    }
}
