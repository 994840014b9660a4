/*
 * Builds Serilog's global logger from configuration and hands out adapters over it. Configure must
 * run before GetLogger, because each adapter wraps whatever Serilog.Log.Logger is at that moment.
 * An adapter taken earlier keeps the previous logger, which is silent by default.
 */
using System;
using BELLAREN.Infrastructure.Logging;
using BELLAREN.Infrastructure.Logging.Serilog;
using Microsoft.Extensions.Configuration;
using static Serilog.ConfigurationLoggerConfigurationExtensions;

/// <summary>
/// 基于配置创建 Serilog 日志。
/// </summary>
class SerilogLoggerFactory : ILoggerFactory, IDisposable
{
    private IConfiguration _configuration;

    internal SerilogLoggerFactory(IConfiguration configuration)
    {
        _configuration = configuration;
    }

    public void BeforeChangeFactory(ILoggerFactory factory)
    {
    }

    public void AfterChangeFactory(ILoggerFactory factory)
    {
    }

    public void Configure()
    {
        // Replaces the process-wide logger. Its sinks and minimum levels come from the supplied
        // configuration.
        Serilog.Log.Logger = new Serilog.LoggerConfiguration().ReadFrom
            .Configuration(_configuration).CreateLogger();
    }

    public ILogger GetLogger(string name)
    {
        return new SerilogLoggerAdapter(Serilog.Log.Logger.WithLoggerName(name));
    }

    public ILoggerEnricher GetEnricher()
    {
        // Returns a new enricher on each call. It holds no state of its own.
        return new SerilogEnricher();
    }

    /// <summary>
    /// 刷新并关闭日志。
    /// </summary>
    public void Dispose()
    {
        // Flushes and closes the global logger, which affects every adapter this factory has
        // returned.
        Serilog.Log.CloseAndFlush();
    }
}
