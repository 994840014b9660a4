/*
 * Wraps a Serilog logger behind the framework's ILogger. Plain calls map one-to-one onto Serilog
 * levels, with Trace going to Verbose and Info to Information. Most overloads that take an
 * exception first pass the logger through WithBusinessExceptionContext, which tags business
 * exceptions and marks them logged. Context methods return a new adapter around a child Serilog
 * logger and leave this one untouched.
 */
using System;
using BELLAREN.Infrastructure.Logging;

class SerilogLoggerAdapter : ILogger
{
    private Serilog.ILogger _logger;

    internal SerilogLoggerAdapter(Serilog.ILogger logger)
    {
        _logger = logger;
    }

    public bool IsEnabled(LogLevel level)
    {
        // The cast is numeric, so LogLevel's values must line up with Serilog's LogEventLevel,
        // which runs from Verbose 0 through Debug 1, Information 2, Warning 3 and Error 4 to Fatal
        // 5.
        Serilog.Events.LogEventLevel seriLogLevel = (Serilog.Events.LogEventLevel)(int)level;
        return _logger.IsEnabled(seriLogLevel);
    }

    public ILogger ForContent(string propertyName, object value)
    {
        // Without destructuring, Serilog stores a complex value through its ToString.
        return new SerilogLoggerAdapter(_logger.ForContext(propertyName, value));
    }

    public ILogger ForObject(string propertyName, object value)
    {
        // Passing true makes Serilog destructure the value, keeping its properties as structured
        // data.
        return new SerilogLoggerAdapter(_logger.ForContext(propertyName, value, true));
    }

    public void Trace(string message, params object[] args)
    {
        // Serilog has no Trace level, and Verbose is its lowest.
        _logger.Verbose(message, args);
    }

    public void Trace(Exception exception, string message, params object[] args)
    {
        // The context is added first, so the event carries ExceptionId and, when set,
        // ExceptionHttpCode alongside the exception. A non-business exception is logged through
        // the plain logger.
        _logger.WithBusinessExceptionContext(exception).Verbose(exception, message, args);
    }

    public void TraceException(string message, Exception exception)
    {
        _logger.WithBusinessExceptionContext(exception).Verbose(exception, message);
    }

    public void Debug(string message, params object[] args)
    {
        _logger.Debug(message, args);
    }

    public void Debug(Exception exception, string message, params object[] args)
    {
        _logger.WithBusinessExceptionContext(exception).Debug(exception, message, args);
    }

    public void DebugException(string message, Exception exception)
    {
        _logger.Debug(exception, message);
    }

    public void Info(string message, params object[] args)
    {
        _logger.Information(message, args);
    }

    public void Info(Exception exception, string message, params object[] args)
    {
        _logger.WithBusinessExceptionContext(exception).Information(exception, message, args);
    }

    public void InfoException(string message, Exception exception)
    {
        _logger.WithBusinessExceptionContext(exception).Information(exception, message);
    }

    public void Warn(string message, params object[] args)
    {
        _logger.Warning(message, args);
    }

    public void Warn(Exception exception, string message, params object[] args)
    {
        _logger.WithBusinessExceptionContext(exception).Warning(exception, message, args);
    }

    public void WarnException(string message, Exception exception)
    {
        _logger.WithBusinessExceptionContext(exception).Warning(exception, message);
    }

    public void Error(string message, params object[] args)
    {
        _logger.Error(message, args);
    }

    public void Error(Exception exception, string message, params object[] args)
    {
        _logger.WithBusinessExceptionContext(exception).Error(exception, message, args);
    }

    public void ErrorException(string message, Exception exception)
    {
        _logger.WithBusinessExceptionContext(exception).Error(exception, message);
    }
    /// <summary>
    /// Produces the same event as Error(exception, message, args).
    /// </summary>
    public void ErrorWithException(Exception exception, string message, params object[] args)
    {
        _logger.WithBusinessExceptionContext(exception).Error(exception, message, args);
    }


    public void Fatal(string message, params object[] args)
    {
        _logger.Fatal(message, args);
    }

    public void Fatal(Exception exception, string message, params object[] args)
    {
        _logger.WithBusinessExceptionContext(exception).Fatal(exception, message, args);
    }

    public void FatalException(string message, Exception exception)
    {
        _logger.WithBusinessExceptionContext(exception).Fatal(exception, message);
    }

    /// <summary>
    /// Produces the same event as Fatal(exception, message, args).
    /// </summary>
    public void FatalWithException(Exception exception, string message, params object[] args)
    {
        _logger.WithBusinessExceptionContext(exception).Fatal(exception, message, args);
    }
}
