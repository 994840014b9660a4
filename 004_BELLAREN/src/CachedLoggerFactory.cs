/*
 * Hands out one CompositeLogger per name from a single process-wide instance, so callers can hold
 * loggers before the real factory exists. AfterChangeFactory later points every cached logger at
 * the new factory's logger of the same name.
 */
using System;
using System.Collections.Generic;
using BELLAREN.Infrastructure.Logging;

class CachedLoggerFactory : ILoggerFactory, IDisposable
{
    /// <summary>
    /// One static lock guards both the creation of the instance and the name cache.
    /// </summary>
    private static readonly object _lock_object = new object();
    private static CachedLoggerFactory _current;

    private Dictionary<string, CompositeLogger> _emptyLoggers = new Dictionary<string, CompositeLogger>();

    internal CachedLoggerFactory()
    {
    }

    public static CachedLoggerFactory Instance
    {
        get
        {
            lock (_lock_object)
            {
                if (_current == null)
                {
                    _current = new CachedLoggerFactory();
                }

                return _current;
            }
        }
    }

    public void BeforeChangeFactory(ILoggerFactory factory)
    {
    }

    public void AfterChangeFactory(ILoggerFactory factory)
    {
        // Only names requested before the change are repointed. Each composite keeps its identity,
        // so references already handed out start writing through the new factory.
        foreach (var item in _emptyLoggers)
        {
            var reset = factory.GetLogger(item.Key);
            item.Value.SwapLogger(reset);
        }
    }

    public void Configure()
    {
    }

    public ILogger GetLogger(string name)
    {
        // Null, empty and whitespace names all share the "default" entry.
        if (string.IsNullOrWhiteSpace(name))
        {
            name = "default";
        }

        lock (_lock_object)
        {
            if (!_emptyLoggers.ContainsKey(name))
            {
                _emptyLoggers[name] = new CompositeLogger(name);
            }

            return _emptyLoggers[name];
        }
    }

    public ILoggerEnricher GetEnricher()
    {
        // This factory offers no enricher.
        return null;
    }

    public void Dispose()
    {
        _emptyLoggers.Clear();
    }
}
