using System;

namespace BELLAREN.Infrastructure.Logging
{
    /// <summary>
    /// Logger used by the framework and the roles.
    /// </summary>
    public interface ILogger
    {
        bool IsEnabled(LogLevel level);

        ILogger ForContent(string propertyName, object value);

        ILogger ForObject(string propertyName, object value);

        void Trace(string message, params object[] args);
        void Trace(Exception exception, string message, params object[] args);
        void TraceException(string message, Exception exception);

        void Debug(string message, params object[] args);
        void Debug(Exception exception, string message, params object[] args);
        void DebugException(string message, Exception exception);

        void Info(string message, params object[] args);
        void Info(Exception exception, string message, params object[] args);
        void InfoException(string message, Exception exception);

        void Warn(string message, params object[] args);
        void Warn(Exception exception, string message, params object[] args);
        void WarnException(string message, Exception exception);

        void Error(string message, params object[] args);
        void Error(Exception exception, string message, params object[] args);
        void ErrorException(string message, Exception exception);

        void Fatal(string message, params object[] args);
        void Fatal(Exception exception, string message, params object[] args);
        void FatalException(string message, Exception exception);
    }
}
