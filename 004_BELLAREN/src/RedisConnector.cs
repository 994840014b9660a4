/*
 * Opens a new StackExchange.Redis connection multiplexer asynchronously for the given connection
 * string on every call, without caching.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using StackExchange.Redis;

[ExcludeFromCodeCoverage]
internal class RedisConnector : IRedisConnector
{
    public async Task<IConnectionMultiplexer> CreateConnectionAsync(string connectionString)
    {
        return await ConnectionMultiplexer.ConnectAsync(connectionString);
    }
}
