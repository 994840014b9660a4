namespace BELLAREN.Infrastructure.Logging;

/// <summary>
/// Holds the current <see cref="ILoggerFactory"/> and hands out loggers from it. Until a factory is
/// set, loggers come from <see cref="CachedLoggerFactory"/>, which the next factory re-targets.
/// </summary>
public static class LogManager
{
    private static readonly object _lock = new object();
    private static ILoggerFactory _factory;

    private static ILoggerFactory Current => _factory ?? CachedLoggerFactory.Instance;

    public static ILogger Get(string name)
    {
        return Current.GetLogger(name);
    }

    /// <summary>
    /// Makes <paramref name="factory"/> the current factory: the old one is told before and after
    /// the change, the new one is configured in between.
    /// </summary>
    public static void SetLoggerFactory(ILoggerFactory factory)
    {
        lock (_lock)
        {
            var old = Current;
            if (ReferenceEquals(old, factory))
            {
                return;
            }

            old.BeforeChangeFactory(factory);
            factory.Configure();
            old.AfterChangeFactory(factory);
            _factory = factory;
        }
    }

    /// <summary>
    /// Goes back to the default factory.
    /// </summary>
    public static void Reset()
    {
        lock (_lock)
        {
            _factory = null;
        }
    }
}
