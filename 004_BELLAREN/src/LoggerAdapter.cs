/*
 * Adapts Microsoft.Extensions.Logging calls from EasyNetQ to the application's logger. Each level
 * is first mapped to the application's LogLevel. IsEnabled asks the application logger about that
 * mapped level. Log renders the message with the caller's formatter and passes it, with the
 * exception, to the logger method for that level.
 */
using System;
using BELLAREN.Infrastructure.Logging;

internal class LoggerAdapter<T> : Microsoft.Extensions.Logging.ILogger<T>
{
    private readonly ILogger log = LogManager.Get(StringTable.GetString(26051));

    public IDisposable BeginScope<TState>(TState state) where TState : notnull => null;

    public bool IsEnabled(Microsoft.Extensions.Logging.LogLevel logLevel)
    {
        return log.IsEnabled(EasyNetQLogLevelAdapted(logLevel));
    }

    public void Log<TState>(Microsoft.Extensions.Logging.LogLevel logLevel, Microsoft.Extensions.Logging.EventId eventId, TState state,
                            Exception? exception, Func<TState, Exception?, string> formatter)
    {
        var logLevelAdapted = EasyNetQLogLevelAdapted(logLevel);
        // The message is already formatted, so no template arguments are passed; for example, a
        // Warning call with an exception reaches log.Warn(exception, text) with an empty argument
        // array.
        logMessage(logLevelAdapted, formatter(state, exception), exception, Array.Empty<object>());
    }

    /// <summary>
    /// Levels map one to one except Critical, which becomes Fatal; None and any other value fall
    /// back to Trace.
    /// </summary>
    private static LogLevel EasyNetQLogLevelAdapted(Microsoft.Extensions.Logging.LogLevel logLevel)
    {
        switch (logLevel)
        {
            case Microsoft.Extensions.Logging.LogLevel.Trace:
                return LogLevel.Trace;
            case Microsoft.Extensions.Logging.LogLevel.Debug:
                return LogLevel.Debug;
            case Microsoft.Extensions.Logging.LogLevel.Information:
                return LogLevel.Information;
            case Microsoft.Extensions.Logging.LogLevel.Warning:
                return LogLevel.Warning;
            case Microsoft.Extensions.Logging.LogLevel.Error:
                return LogLevel.Error;
            case Microsoft.Extensions.Logging.LogLevel.Critical:
                return LogLevel.Fatal;
            default:
                return LogLevel.Trace;
        }
    }

    /// <summary>
    /// Each of the six levels produced by the mapping has its own branch, and any other value is
    /// logged as Trace.
    /// </summary>
    private void logMessage(LogLevel logLevel, string message, Exception? exception, object[] args)
    {
        switch (logLevel)
        {
            case LogLevel.Trace:
                log.Trace(exception, message, args);
                break;
            case LogLevel.Debug:
                log.Debug(exception, message, args);
                break;
            case LogLevel.Information:
                log.Info(exception, message, args);
                break;
            case LogLevel.Warning:
                log.Warn(exception, message, args);
                break;
            case LogLevel.Error:
                log.Error(exception, message, args);
                break;
            case LogLevel.Fatal:
                log.Fatal(exception, message, args);
                break;
            default:
                log.Trace(exception, message, args);
                break;
        }
    }
}
