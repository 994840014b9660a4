/*
 * Console logger that prefixes each line with its name and the context pairs it carries, then
 * hands the text to LogConsole.WriteLine for placeholder colouring. ForContent and ForObject
 * return new instances with a copied dictionary, so context grows along a chain of children
 * without touching the parent. Every level writes the same way. The exception overloads add a
 * second line that holds only the exception's message.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using BELLAREN.Infrastructure.Logging;

/// <summary>
/// 定义一个日志引擎。
/// </summary>
class ContextLogger : ILogger
{
    private readonly string _name;
    /// <summary>
    /// Maps property names to text. A duplicate key overwrites the inherited value.
    /// </summary>
    private Dictionary<string, string> _contentProperties;

    /// <summary>
    /// 构造函数。
    /// </summary>
    internal ContextLogger(string name, Dictionary<string, string> contentProperties = null, string key = null, string value = null)
    {
        _name = name;
        _contentProperties = contentProperties;

        // A null dictionary becomes a fresh empty one, so a root logger shares no state.
        if (_contentProperties == null)
        {
            _contentProperties = new Dictionary<string, string>();
        }
        //构造上下文信息

        if (!string.IsNullOrWhiteSpace(key) && !string.IsNullOrWhiteSpace(value))
        {
            _contentProperties[key] = value;
        }
    }

    public bool IsEnabled(LogLevel level)
    {
        // There is no level filtering here, so every call writes.
        return true;
    }

    public ILogger ForContent(string propertyName, object value)
    {
        // Example: ForContent("Id", 7) on "Orders" stores "7". A null value stays null, so the
        // pair is left out.
        return new ContextLogger(_name, new Dictionary<string, string>(_contentProperties), propertyName, value?.ToString());
    }

    public ILogger ForObject(string propertyName, object value)
    {
        // Objects are stored as JSON text. Null becomes an empty string, which again leaves the
        // pair out.
        return new ContextLogger(_name, new Dictionary<string, string>(_contentProperties), propertyName, value == null ? string.Empty : JsonSerializer.Serialize(value));
    }

    public void WriteLog(string message, params object[] args)
    {
        var kvp = string.Empty;
        foreach (var item in _contentProperties)
        {
            // Example: name "Orders" with {Id: 7} and message "Saved {_}" gives "Orders :    [Id:
            // 7]   Saved {_}" before placeholders are filled. A value containing "{_}" would take
            // a parameter meant for the message.
            kvp += $"   [{item.Key}: {item.Value}]   ";
        }

        // Because the prefix is added first, the text is never blank, so even a null message
        // prints the name line.
        message = _name + " : " + kvp + message;

        LogConsole.WriteLine(message, args);
    }


    /// <summary>
    /// 输出跟踪信息到控制台。
    /// </summary>
    /// <param name="message"></param>
    /// <param name="args"></param>
    public void Trace(string message, params object[] args)
    {
        WriteLog(message, args);
    }

    public void Trace(Exception exception, string message, params object[] args)
    {
        WriteLog(message, args);
        // The exception's message is written as its own line without parameters. The stack trace
        // and inner exceptions are not written.
        WriteLog(exception?.Message);
    }

    public void TraceException(string message, Exception exception)
    {
        // These overloads pass no args, so any "{_}" in the message prints as a magenta "_".
        WriteLog(message);
        WriteLog(exception?.Message);
    }

    /// <summary>
    /// 输入调试信息到控制台。
    /// </summary>
    public void Debug(string message, params object[] args)
    {
        WriteLog(message, args);
    }


    public void Debug(Exception exception, string message, params object[] args)
    {
        WriteLog(message, args);
        WriteLog(exception?.Message);
    }

    /// <summary>
    /// 输入调试异常到控制台。
    /// </summary>
    public void DebugException(string message, Exception exception)
    {
        WriteLog(message);
        WriteLog(exception?.Message);
    }

    /// <summary>
    /// 输出常规日志到控制台。
    /// </summary>
    /// <param name="message"></param>
    /// <param name="args"></param>
    public void Info(string message, params object[] args)
    {
        WriteLog(message, args);
    }

    public void Info(Exception exception, string message, params object[] args)
    {
        WriteLog(message, args);
        WriteLog(exception?.Message);
    }

    public void InfoException(string message, Exception exception)
    {
        WriteLog(message);
        WriteLog(exception?.Message);
    }

    /// <summary>
    /// 输出警告信息到控制台。
    /// </summary>
    public void Warn(string message, params object[] args)
    {
        WriteLog(message, args);
    }

    public void Warn(Exception exception, string message, params object[] args)
    {
        WriteLog(message, args);
        WriteLog(exception?.Message);
    }

    /// <summary>
    /// 输出警告异常到控制台。
    /// </summary>
    public void WarnException(string message, Exception exception)
    {
        WriteLog(message);
        WriteLog(exception?.Message);
    }

    /// <summary>
    /// 输出错误信息到控制台。
    /// </summary>
    /// <param name="message"></param>
    /// <param name="args"></param>

    public void Error(string message, params object[] args)
    {
        WriteLog(message, args);
    }

    public void Error(Exception exception, string message, params object[] args)
    {
        WriteLog(message, args);
        WriteLog(exception?.Message);
    }

    public void ErrorException(string message, Exception exception)
    {
        WriteLog(message);
        WriteLog(exception?.Message);
    }

    /// <summary>
    /// 输出致命信息到控制台。
    /// </summary>
    /// <param name="message"></param>
    /// <param name="args"></param>

    public void Fatal(string message, params object[] args)
    {
        WriteLog(message, args);
    }

    public void Fatal(Exception exception, string message, params object[] args)
    {
        WriteLog(message, args);
        WriteLog(exception?.Message);
    }

    public void FatalException(string message, Exception exception)
    {
        WriteLog(message);
        WriteLog(exception?.Message);
    }
}
