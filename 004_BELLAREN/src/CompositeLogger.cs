/*
 * A logger facade that forwards every call to a replaceable inner logger. It starts with a console
 * ContextLogger of the same name, and SwapLogger installs another, so a reference taken early
 * keeps working after the logging setup changes. Replaced loggers are kept in a list until
 * Dispose.
 */
using System;
using System.Collections.Generic;
using BELLAREN.Infrastructure.Logging;

/// <summary>
/// 定义一个日志引擎。
/// </summary>
class CompositeLogger : ILogger, IDisposable
{
    private readonly string _name;
    /// <summary>
    /// Every inner logger replaced by SwapLogger, oldest first.
    /// </summary>
    private IList<ILogger> _originLoggers = new List<ILogger>();
    private ILogger _logger;

    /// <summary>
    /// 构造函数。
    /// </summary>
    /// <param name="name"></param>
    internal CompositeLogger(string name)
    {
        _name = name;
        // Until a swap, output goes to the console through ContextLogger.
        _logger = new ContextLogger(name);
    }

    internal void SwapLogger(ILogger logger)
    {
        // The current logger is stored before it is replaced. Example: after new
        // CompositeLogger("Orders") then SwapLogger(s), the list holds the ContextLogger and calls
        // go to s.
        _originLoggers.Add(_logger);
        _logger = logger;
    }

    public bool IsEnabled(LogLevel level)
    {
        // Answers from whichever inner logger is current, so the result can change after a swap.
        return _logger.IsEnabled(level);
    }

    public ILogger ForContent(string propertyName, object value)
    {
        // The child comes from the current inner logger and is not a CompositeLogger. It stays
        // bound to that logger even after a later SwapLogger.
        return _logger.ForContent(propertyName, value);
    }

    public ILogger ForObject(string propertyName, object value)
    {
        // As with ForContent, the returned child does not follow later swaps.
        return _logger.ForObject(propertyName, value);
    }

    /// <summary>
    /// 输出常规日志到控制台。
    /// </summary>
    /// <param name="message"></param>
    /// <param name="args"></param>
    public void Info(string message, params object[] args)
    {
        // Every level method forwards unchanged, so formatting, filtering and exception handling
        // belong to the inner logger.
        _logger.Info(message, args);
    }

    public void Info(Exception exception, string message, params object[] args)
    {
        _logger.Info(exception, message, args);
    }

    public void InfoException(string message, Exception exception)
    {
        _logger.InfoException(message, exception);
    }

    /// <summary>
    /// 输出跟踪信息到控制台。
    /// </summary>
    /// <param name="message"></param>
    /// <param name="args"></param>
    public void Trace(string message, params object[] args)
    {
        _logger.Trace(message, args);
    }

    public void Trace(Exception exception, string message, params object[] args)
    {
        _logger.Trace(exception, message, args);
    }

    public void TraceException(string message, Exception exception)
    {
        _logger.TraceException(message, exception);
    }

    /// <summary>
    /// 输出警告信息到控制台。
    /// </summary>
    /// <param name="message"></param>
    /// <param name="args"></param>
    public void Warn(string message, params object[] args)
    {
        _logger.Warn(message, args);
    }

    public void Warn(Exception exception, string message, params object[] args)
    {
        _logger.Warn(exception, message, args);
    }

    public void WarnException(string message, Exception exception)
    {
        _logger.WarnException(message, exception);
    }

    /// <summary>
    /// 输出调试信息到控制台。
    /// </summary>
    /// <param name="message"></param>
    /// <param name="args"></param>
    public void Debug(string message, params object[] args)
    {
        _logger.Debug(message, args);
    }


    public void Debug(Exception exception, string message, params object[] args)
    {
        _logger.Debug(exception, message, args);
    }


    /// <summary>
    /// 输出调试异常到控制台。
    /// </summary>
    /// <param name="message"></param>
    /// <param name="exception"></param>
    public void DebugException(string message, Exception exception)
    {
        _logger.DebugException(message, exception);
    }

    /// <summary>
    /// 输出致命信息到控制台。
    /// </summary>
    /// <param name="message"></param>
    /// <param name="args"></param>
    public void Fatal(string message, params object[] args)
    {
        _logger.Fatal(message, args);
    }

    public void Fatal(Exception exception, string message, params object[] args)
    {
        _logger.Fatal(exception, message, args);
    }

    public void FatalException(string message, Exception exception)
    {
        _logger.FatalException(message, exception);
    }

    /// <summary>
    /// 输出错误信息到控制台。
    /// </summary>
    /// <param name="message"></param>
    /// <param name="args"></param>
    public void Error(string message, params object[] args)
    {
        _logger.Error(message, args);
    }

    /// <summary>
    /// 输出错误异常信息到控制台。
    /// </summary>
    /// <param name="message"></param>
    /// <param name="exception"></param>
    public void ErrorException(string message, Exception exception)
    {
        _logger.ErrorException(message, exception);
    }

    public void Error(Exception exception, string message, params object[] args)
    {
        _logger.Error(exception, message, args);
    }


    public void Dispose()
    {
        _originLoggers?.Clear();
        // With the inner logger set to null, Dispose must come after the last logging call.
        _logger = null;
    }
}
