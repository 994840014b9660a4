using System;

namespace BELLAREN.Infrastructure.Cache
{
    /// <summary>
    /// Tworzy pamięć podręczną danego rodzaju.
    /// </summary>
    public interface ICacheServiceFactory : IDisposable
    {
        ICacheService Create(string connectionString, CacheType cacheType);
    }
}
