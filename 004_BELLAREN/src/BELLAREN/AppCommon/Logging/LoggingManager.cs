using System;
using System.Diagnostics;
using BELLAREN.Infrastructure.Logging;

namespace BELLAREN.AppCommon.Logging
{
    /// <summary>
    /// Start-up steps of the logging: flushing before the host is built, and sending
    /// System.Diagnostics trace output to <see cref="LogManager"/>.
    /// </summary>
    internal static class LoggingManager
    {
        private static LogManagerTraceListener listener;

        public static void PreBuildFlush()
        {
            Trace.Flush();
            Console.Out.Flush();
        }

        public static void RedirectMicrosoftAndSystemLoggingToLogManager()
        {
            // The listener asks LogManager for its logger on every write, so a factory set later by
            // a module is used as well.
            if (listener == null)
            {
                listener = new LogManagerTraceListener();
                Trace.Listeners.Add(listener);
            }
        }

        private class LogManagerTraceListener : TraceListener
        {
            public override void Write(string message)
            {
                LogManager.Get("System").Trace(message);
            }

            public override void WriteLine(string message)
            {
                LogManager.Get("System").Trace(message);
            }
        }
    }
}
