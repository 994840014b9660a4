using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using EasyNetQ;
using EasyNetQ.DI;
using BELLAREN.Infrastructure.Logging;
using ILogger = BELLAREN.Infrastructure.Logging.ILogger;

/// <summary>
/// Keeps one advanced bus per connection string, created lazily.
/// </summary>
internal class BusRegistry : IBusConnector, IDisposable
{
    private static readonly ILogger log = LogManager.Get("RedisCache");

    private readonly ConcurrentDictionary<string, IAdvancedBus> busCache =
        new ConcurrentDictionary<string, IAdvancedBus>();

    public Task<IAdvancedBus> GetBus(string connectionString)
    {
        // Double-checked lock: createBus runs inside the lock, so at most one bus is created per
        // string.
        if (!busCache.ContainsKey(connectionString))
        {
            lock (busCache)
            {
                if (!busCache.ContainsKey(connectionString))
                {
                    busCache.TryAdd(connectionString, createBus(connectionString));
                }
            }
        }

        if (busCache.TryGetValue(connectionString, out var bus))
        {
            return Task.FromResult(bus);
        }

        // Only the connection string's hash is logged and thrown, never the string itself.
        throw new InvalidOperationException("No bus exists for Redis instance with hash " +
                                            connectionString.GetHashCode());
    }

    private IAdvancedBus createBus(string connectionString)
    {
        log.Trace("Creating RedisBus for connection with hash {connHash}", connectionString.GetHashCode());

        // Routes EasyNetQ's library logging into the application logger through LoggerAdapter.
        var bus = RabbitHutch.CreateBus(connectionString,
                                        c => c.Register(typeof(EasyNetQ.Logging.ILogger<>), typeof(LoggerAdapter<>),
                                                        Lifetime.Singleton)
                                       );

        return bus.Advanced;
    }

    public void Dispose()
    {
        if (busCache is null)
        {
            return;
        }

        // Buses are disposed before the cache is cleared, so a later GetBus creates new ones.
        foreach (var (_, value) in busCache)
        {
            value?.Dispose();
        }

        busCache.Clear();
    }
}
