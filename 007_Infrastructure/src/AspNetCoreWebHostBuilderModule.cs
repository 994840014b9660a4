/*
 * Startup module that, when a web host builder is initialized, tells it to use the Startup class
 * for application configuration.
 */
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.AspNetCore;
using Microsoft.AspNetCore.Hosting;

internal class AspNetCoreWebHostBuilderModule : StartupModuleBase, IWebHostBuilderInitializer
{

    public override string Name => "AspNetCoreWebHostBuilder";

    public void InitializeWebHostBuilder(IWebHostBuilder context)
    {
        context.UseStartup<Startup>();
    }

}
