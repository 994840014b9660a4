/*
 * Creates and caches one EasyNetQ advanced bus per connection string and disposes them together.
 * CreateConnection returns the cached bus or builds one under a lock. createBus builds each bus
 * inside its own service provider, which also routes EasyNetQ logging to LoggerAdapter, and keeps
 * that provider in busProviders so Dispose can release it. Both dictionaries are keyed by the full
 * connection string.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using EasyNetQ;
using Microsoft.Extensions.DependencyInjection;
using BELLAREN.Infrastructure.Logging;
using ILogger = BELLAREN.Infrastructure.Logging.ILogger;

internal class BusRegistry : IBusConnector, IDisposable
{
    private static readonly ILogger log = LogManager.Get("RedisCache");

    private readonly ConcurrentDictionary<string, IAdvancedBus> busCache =
        new ConcurrentDictionary<string, IAdvancedBus>();

    /// <summary>
    /// EasyNetQ 8 builds the bus in a service provider; the provider owns the bus and is disposed
    /// in its place.
    /// </summary>
    private readonly ConcurrentDictionary<string, ServiceProvider> busProviders =
        new ConcurrentDictionary<string, ServiceProvider>();

    public Task<IAdvancedBus> CreateConnection(string connectionString)
    {
        // Double-checked lookup: the lock-free check skips locking once a bus exists, and the
        // second check inside the lock keeps two callers from both building a bus for the same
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

        // Only the hash code of the connection string appears here and in the trace log, never the
        // string itself.
        throw new InvalidOperationException("No bus exists for Redis instance with hash " +
                                            connectionString.GetHashCode());
    }

    private IAdvancedBus createBus(string connectionString)
    {
        log.Trace("Creating RedisBus for connection with hash {connHash}", connectionString.GetHashCode());

        var services = new ServiceCollection();
        services.AddEasyNetQ(connectionString);
        services.AddSingleton(typeof(Microsoft.Extensions.Logging.ILogger<>), typeof(LoggerAdapter<>));
        var provider = services.BuildServiceProvider();
        // Stored before the bus is resolved, so Dispose can release the provider and the bus it
        // owns.
        busProviders[connectionString] = provider;
        var bus = provider.GetRequiredService<IBus>();
        return bus.Advanced;
    }

    public void Dispose()
    {
        if (busCache is null)
        {
            return;
        }

        // Buses are disposed before the cache is cleared, so a later CreateConnection creates new ones.
        // EasyNetQ 8 services are only asynchronously disposable.
        foreach (var (_, value) in busProviders)
        {
            value?.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }
        busProviders.Clear();

        busCache.Clear();
    }
}
