/*
 * Coordinates host start and stop over the registered startup modules. On start it builds a
 * context holding the container and the stopping token, then awaits RunAsync on each module
 * through EachAsync. If a startup stopwatch exists, it is stopped and a per-step timing table from
 * BellarenHost.metrics is printed and logged with the total. On stop, StopAsync is awaited on each
 * module.
 */
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BELLAREN.AppCommon;
using BELLAREN.AppCommon.Hosts;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.Logging;

class StartupService : IStartupService
{
    readonly IContainerAccess iocReolver;
    readonly IStartupModules ioc_startupModules;
    public StartupService(IContainerAccess iocResolver, IStartupModules startupModules)
    {
        ioc_startupModules = startupModules;
        iocReolver = iocResolver;
    }
    /// <summary>
    /// Start the service.
    /// </summary>
    /// <returns>A <see cref="Task" /> representing the work performed.</returns>
    public async Task StartAsync(CancellationToken stoppingToken)
    {
        _logger.Trace("初始化启动服务 ...");
        StartupContext startupContext = new StartupContext
        {
            Container = iocReolver.Container,
            StoppingToken = stoppingToken,
        };

        // The timing report below runs only after every module's RunAsync has completed.
        await ioc_startupModules.EachAsync(x => x.RunAsync(startupContext), "服务启动");

        long ls_elapsed = 0;
        // Without a startup stopwatch, no timing report is written.
        if (StartupStopwatch.GetStopwatch() != null)
        {
            StartupStopwatch.GetStopwatch().Stop();
            ls_elapsed = StartupStopwatch.GetStopwatch().ElapsedMilliseconds;
            ServiceStartupComplete(ls_elapsed);
        }

    }
    private void ServiceStartupComplete(long elapsed)
    {
        // DefaultIfEmpty supplies one default entry so that Max does not throw on empty metrics; a
        // null key counts as length 0.
        int maxLabelLength = BELLAREN.AppCommon.Hosts.BellarenHost.metrics.DefaultIfEmpty().Max(x => x.Key?.ToString().Length ?? 0);
        ConsoleX.WriteLine("步骤服务启动耗时统计");
        // The column width comes from the longest key, so the labels line up at the separator, for
        // example keys of 4 and 9 characters both padded to 9.
        ConsoleX.WriteLine("---".PadLeft(maxLabelLength, ' ') + "| ______________");

        ILogger ioc_logger = _logger;
        foreach (var item in BELLAREN.AppCommon.Hosts.BellarenHost.metrics)
        {
            // Each step's time is attached to the logger under its name, with "[urls]" removed, so
            // the final Info entry carries every step's value.
            ioc_logger = ioc_logger.ForContent(item.Key.Replace("[urls]", "") + "_启动耗时", item.Value);
            ConsoleX.WriteLine("{0} | {1}ms", item.Key.PadLeft(maxLabelLength, ' '), item.Value);

        }
        ioc_logger.Info("服务启动完成，耗时 {elapsed}ms", elapsed);
    }
    /// <summary>
    /// Stop the service.
    /// </summary>
    /// <returns>A <see cref="Task" /> representing the work performed.</returns>
    public async Task StopAsync(CancellationToken stoppingToken) => await this.ioc_startupModules.EachAsync(x => x.StopAsync(), "服务停止");
    static ILogger _logger = LogManager.Get("Host");

    private class StartupContext : IStartupContext
    {
        public IContainer Container { get; internal set; }

        public CancellationToken StoppingToken { get; internal set; }
    }
}
