using System;
using NHibernate;

namespace Microsoft.Extensions.Logging
{
    /// <summary>
    /// Routes NHibernate's internal logging to a Microsoft.Extensions.Logging logger factory.
    /// </summary>
    public static class NHibernateLoggerProviderExtensions
    {
        public static void UseAsNHibernateLoggerProvider(this ILoggerFactory loggerFactory)
        {
            NHibernateLogger.SetLoggersFactory(new NHibernateLoggerFactory(loggerFactory));
        }

        private class NHibernateLoggerFactory : INHibernateLoggerFactory
        {
            private readonly ILoggerFactory _loggerFactory;

            public NHibernateLoggerFactory(ILoggerFactory loggerFactory)
            {
                _loggerFactory = loggerFactory;
            }

            public INHibernateLogger LoggerFor(string keyName) => new NHibernateLoggerAdapter(_loggerFactory.CreateLogger(keyName));

            public INHibernateLogger LoggerFor(Type type) => new NHibernateLoggerAdapter(_loggerFactory.CreateLogger(type));
        }

        private class NHibernateLoggerAdapter : INHibernateLogger
        {
            private readonly ILogger _logger;

            public NHibernateLoggerAdapter(ILogger logger)
            {
                _logger = logger;
            }

            public void Log(NHibernateLogLevel logLevel, NHibernateLogValues state, Exception exception)
            {
                _logger.Log(ToLogLevel(logLevel), exception, state.Format, state.Args);
            }

            public bool IsEnabled(NHibernateLogLevel logLevel) => _logger.IsEnabled(ToLogLevel(logLevel));

            private static LogLevel ToLogLevel(NHibernateLogLevel logLevel)
            {
                switch (logLevel)
                {
                    case NHibernateLogLevel.Trace: return LogLevel.Trace;
                    case NHibernateLogLevel.Debug: return LogLevel.Debug;
                    case NHibernateLogLevel.Info: return LogLevel.Information;
                    case NHibernateLogLevel.Warn: return LogLevel.Warning;
                    case NHibernateLogLevel.Error: return LogLevel.Error;
                    case NHibernateLogLevel.Fatal: return LogLevel.Critical;
                    default: return LogLevel.None;
                }
            }
        }
    }
}
