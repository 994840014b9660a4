using System;
using System.Threading.Tasks;

namespace BELLAREN.Infrastructure.Cache
{
    /// <summary>
    /// Pamięć podręczna klucz-wartość.
    /// </summary>
    public interface ICacheService : IDisposable
    {
        Task<T> Get<T>(string key);

        Task<bool> Remove(string key);

        Task<bool> Set<T>(string key, T value);

        Task<bool> Set<T>(string key, T value, TimeSpan expirationTime);

        Task FlushAll();
    }
}
