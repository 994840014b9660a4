/*
 * Startup module whose only active work is adding Application Insights telemetry services when the
 * service collection is initialized. Its ASP.NET app hook and host builder hook have empty bodies,
 * so it adds no middleware and no host settings.
 */
using BELLAREN.App.Host;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.AspNetCore;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

internal class AzureMonitoringStartupModule : StartupModuleBase, IServiceCollectionInitializer, IApplicationBuilderModule, IHostBuilderInitializer
{
    public override int? Order => 50;

    public override string Name => "AzureMonitoringStartpModule";

    public void InitializeServiceCollection(IServiceCollection context)
    {
        // AddApplicationInsightsTelemetry is the Application Insights SDK extension that registers
        // its telemetry collection services in the container.
        context.AddApplicationInsightsTelemetry();
    }

    public void ConfigureAspNetApp(IApplicationBuilder app)
    {
    }

    public void InitializeHostBuilder(IHostBuilder builder)
    {
    }
}
