/*
 * Startup module that points LogManager at a Serilog-based factory built from the "NLog"
 * configuration and registers Serilog on the host builder; it also sends assembly-load failures to
 * a fatal log entry.
 */
using BELLAREN.App.Host;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Logging;
using Microsoft.Extensions.Hosting;
using Serilog;
using System.Threading.Tasks;

internal class LoggingStartup : StartupModuleBase, IHostBuilderInitializer
{
    public override string Name => "日志配置";

    public override Task InitializeAsync(ISetupRoot setup)
    {
        LogManager.SetLoggerFactory(new SerilogLoggerFactory(BELLAREN.Infrastructure.Configuration.BellarenConfigurationBuilder.Build("NLog")));
        Log.Information("=>全部日志记录到文件和控制台");

        return Task.CompletedTask;
    }

    public void InitializeHostBuilder(IHostBuilder hostBuilder)
    {
        hostBuilder.UseSerilog();

        BELLAREN.App.DomainAssemblyResolving.SetLogger(e => Log.Fatal(e, "无法加载组件"));
    }

}
