/*
 * Wraps a Microsoft.Extensions.Caching.Memory cache behind the asynchronous cache interface, and
 * each task completes synchronously. FlushAll swaps in a fresh cache and disposes the old one.
 */
using BELLAREN.Infrastructure.Cache;
using Microsoft.Extensions.Caching.Memory;
using System;
using System.Threading.Tasks;

internal class MemoryCacheService : ICacheService
{

    #region Atrybuty

    private MemoryCache cache;

    #endregion Atrybuty
    #region Constructor
    public MemoryCacheService()
    {
        CreateCache();
    }

    private void CreateCache()
    {
        // Expired entries are swept at most every 15 minutes, but reading an expired entry still
        // misses.
        MemoryCacheOptions cacheOptions = new MemoryCacheOptions() { ExpirationScanFrequency = TimeSpan.FromMinutes(15) };
        cache = new MemoryCache(cacheOptions);
    }

    #endregion Constructor

    public void Dispose()
    {
        cache.Dispose();
    }

    #region ICacheService

    public Task<T> Get<T>(string key)
    {
        // A missing key yields default(T).
        return Task.FromResult<T>(cache.Get<T>(key));
    }

    public Task<bool> Remove(string key)
    {
        cache.Remove(key);

        // Reports true whether or not the key existed.
        return Task.FromResult(true);
    }

    public Task<bool> Set<T>(string key, T value)
    {
        // The default lifetime is 15 minutes, counted from when the entry is set.
        cache.Set(key, value, TimeSpan.FromMinutes(15));

        return Task.FromResult(true);
    }

    public Task<bool> Set<T>(string key, T value, TimeSpan expirationTime)
    {
        cache.Set(key, value, expirationTime);
        return Task.FromResult(true);
    }

    public Task FlushAll()
    {
        var cacheOld = cache;
        CreateCache();
        cacheOld.Dispose();
        return Task.CompletedTask;
    }

    #endregion ICacheService
}
