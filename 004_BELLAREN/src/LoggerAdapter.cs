using System;
using BELLAREN.Infrastructure.Logging;

/// <summary>
/// Bridges EasyNetQ log calls to the application logger, mapping each level one to one.
/// </summary>
internal class LoggerAdapter<T> : EasyNetQ.Logging.ILogger<T>, EasyNetQ.Logging.ILogger
{
    private readonly ILogger log = LogManager.Get(StringTable.GetString(26051));

    public bool Log(EasyNetQ.Logging.LogLevel logLevel, Func<string>? messageFunc, Exception? exception = null,
                    params object[] args)
    {
        var logLevelAdapted = EasyNetQLogLevelAdapted(logLevel);
        // A null message function is EasyNetQ's way of asking whether the level is enabled;
        // nothing is logged in that case.
        if (messageFunc is null)
        {
            return log.IsEnabled(logLevelAdapted);
        }

        logMessage(logLevelAdapted, messageFunc.Invoke(), exception, args);

        return true;
    }

    /// <summary>
    /// Unknown levels fall back to Trace.
    /// </summary>
    private static LogLevel EasyNetQLogLevelAdapted(EasyNetQ.Logging.LogLevel logLevel)
    {
        switch (logLevel)
        {
            case EasyNetQ.Logging.LogLevel.Trace:
                return LogLevel.Trace;
            case EasyNetQ.Logging.LogLevel.Debug:
                return LogLevel.Debug;
            case EasyNetQ.Logging.LogLevel.Info:
                return LogLevel.Info;
            case EasyNetQ.Logging.LogLevel.Warn:
                return LogLevel.Warn;
            case EasyNetQ.Logging.LogLevel.Error:
                return LogLevel.Error;
            case EasyNetQ.Logging.LogLevel.Fatal:
                return LogLevel.Fatal;
            default:
                return LogLevel.Trace;
        }
    }

    /// <summary>
    /// args are passed through as format arguments for the message.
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
            case LogLevel.Info:
                log.Info(exception, message, args);
                break;
            case LogLevel.Warn:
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
