/*
 * Pushes a named property onto Serilog's ambient LogContext. Disposing the returned handle removes
 * it, and it appears only where the logger enriches from LogContext.
 */
using BELLAREN.Infrastructure.Logging;
using Microsoft.Extensions.Options;
using System;

namespace BELLAREN.Infrastructure.Logging.Serilog;

/// <summary>
/// 向日志上下文推送属性。
/// </summary>
public class SerilogEnricher : ILoggerEnricher
{
    public IDisposable PushProperty(string name, object value, bool destructureObjects)
    {
        return global::Serilog.Context.LogContext.PushProperty(name, value, destructureObjects);
    }
}
