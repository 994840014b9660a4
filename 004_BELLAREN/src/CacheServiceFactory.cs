/*
 * Builds in-memory cache services and keeps each one, so that Dispose releases them all together.
 */
using BELLAREN.Infrastructure.Cache;
using System.Collections.Generic;

internal class CacheServiceFactory : ICacheServiceFactory
{
    #region Atrybuty

    private List<ICacheService> _disposables = new List<ICacheService>();

    #endregion Atrybuty

    /// <summary>
    /// The connection string and cache type are ignored, and every call yields a new
    /// MemoryCacheService.
    /// </summary>
    public ICacheService Create(string connectionString, CacheType cacheType)
    {
        var cacheService = new MemoryCacheService();
        _disposables.Add(cacheService);

        return cacheService;
    }

    public void Dispose()
    {
        foreach (var item in _disposables)
        {
            item.Dispose();
        }
        _disposables.Clear();
        _disposables = null;
    }
}
