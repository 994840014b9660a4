/*
 * Hands out one shared Redis multiplexer per connection string. It opens the multiplexer through
 * IRedisConnector on the first request and disposes all of them on Dispose.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using StackExchange.Redis;
using BELLAREN.Infrastructure.Redis;

internal class RedisMultiplexerCache : IRedisMultiplexerFactory, IDisposable
{
    private readonly IRedisConnector connections;
    private readonly ConcurrentDictionary<string, IConnectionMultiplexer> instancesMap = new();
    private readonly SemaphoreSlim semaphoreSlim = new(1, 1);

    public RedisMultiplexerCache(IRedisConnector connections)
    {
        this.connections = connections;
    }

    public async Task<IConnectionMultiplexer> GetMultiplexer(string connectionString)
    {
        if (instancesMap.TryGetValue(connectionString, out var multiplexer))
        {
            return multiplexer;
        }

        // One semaphore serialises creation for all connection strings; the second lookup stops a
        // waiter from opening a duplicate connection after another caller has stored one.
        await semaphoreSlim.WaitAsync();
        try
        {
            if (instancesMap.TryGetValue(connectionString, out multiplexer))
            {
                return multiplexer;
            }

            // If connecting throws, nothing is stored and the finally block still releases the
            // semaphore, so a later call tries again.
            instancesMap[connectionString] = await connections.CreateConnectionAsync(connectionString);
        }
        finally
        {
            semaphoreSlim.Release();
        }

        return instancesMap[connectionString];
    }

    public void Dispose()
    {
        foreach (var pair in instancesMap)
        {
            pair.Value.Dispose();
        }
    }
}
