/*
 * ASP.NET Core startup class that hands both startup phases to the module system.
 * ConfigureServices wraps the service collection in a ServiceCollectionContext and passes it to
 * each module implementing IServiceCollectionInitialized. Configure lets each
 * IApplicationBuilderModule add its middleware. The constructor receives the environment and
 * configuration but stores neither, and Dispose releases nothing.
 */
using System;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.AspNetCore;
using BELLAREN.Infrastructure.Logging;
using BELLAREN.AppCommon.Startup;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

internal class Startup : IDisposable
{
    private static ILogger Log = LogManager.Get("AspNetCoreAppStartup");

    public Startup(IHostEnvironment env, IConfiguration config)
    {
    }

    public void ConfigureServices(IServiceCollection services)
    {
        RegisterServiceContext(services);
    }

    protected void RegisterServiceContext(IServiceCollection services)
    {
        var context = new ServiceCollectionContext(services);
        StartupModules.Instance
            .Each(x =>
                {
                    // Only IServiceCollectionInitialized is called here.
                    // IServiceCollectionInitializer, as implemented by
                    // AzureMonitoringStartupModule, is not invoked from this class.
                    var initialized = x as IServiceCollectionInitialized;
                    if (initialized != null)
                    {
                        initialized.AfterInitializeServiceCollection(context);
                    }
                },
                "AfterInitializeServiceCollection");
    }

    /// <summary>
    /// Modules add middleware in the order StartupModules returns them, so module order decides
    /// pipeline order.
    /// </summary>
    public void Configure(IApplicationBuilder app, IWebHostEnvironment env)
    {
        Log.Trace("Configure ApplicationBuilder");
        StartupModules.Instance
            .Each(x =>
                {
                    var module = x as IApplicationBuilderModule;
                    if (module == null)
                    {
                        return;
                    }
                    // The module's type or name is logged before it configures the app, so the
                    // trace shows which module added which middleware.
                    Log.Trace("ConfigureAspNetApp by module {StartupModuleName}", x._GetTypeOrName());
                    module.ConfigureAspNetApp(app);
                },
                "ConfigureAspNetApp");

    }

    public void Dispose()
    {
    }
}
