/*
 * Asynchronously returns a StackExchange.Redis connection multiplexer for a connection string; the
 * factory itself is disposable.
 */
using System;
using System.Threading.Tasks;
using StackExchange.Redis;

namespace BELLAREN.Infrastructure.Redis
{
    public interface IRedisMultiplexerFactory : IDisposable
    {
        Task<IConnectionMultiplexer> GetMultiplexer(string connectionString);
    }
}
