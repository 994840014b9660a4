/*
 * Startup module that connects ASP.NET Core hosting and HTTP command routing to the module system.
 * Register adds the web host builder and Application Insights modules. InitializeAsync adds the
 * HTTP context, logging, routing and endpoint modules. Configure puts the context adapter, command
 * dispatcher and route map into the container. Web hosting begins in InitializeHostBuilder:
 * ConfigureWebHostDefaults calls back into SetupWebHostBuilder, which lets each module
 * implementing IWebHostBuilderInitializer adjust the web host builder, and that is how
 * AspNetCoreWebHostBuilderModule gets to set Startup.
 */
using BELLAREN.App.Host;
using BELLAREN.Infrastructure.AspNetCore.Dispatcher;
using BELLAREN.Infrastructure.AspNetCore.Modules;
using BELLAREN.Infrastructure.IoC;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;
using BELLAREN.AppCommon.Startup;
using System.Threading.Tasks;

namespace BELLAREN.Infrastructure.AspNetCore
{
    public partial class AspNetRoutingStartupModule : StartupModuleBase, IHostBuilderInitializer
    {
        public override string Name => "AspNetRoutingStartupModule";

        public override void Register(ISetupRoot root)
        {
            root.AddStartupModule<AspNetCoreWebHostBuilderModule>();
            root.AddStartupModule<AzureMonitoringStartupModule>();
        }
        public override Task InitializeAsync(ISetupRoot setupRoot)
        {
            setupRoot.AddStartupModule<SetHttpContextModule>();
            setupRoot.AddStartupModule<LoggerMiddlewareModule>();
            setupRoot.AddStartupModule<RoutingConfigModule>();
            setupRoot.AddStartupModule<RoutingStartupModule>();
            setupRoot.AddStartupModule<EndpointsStartupModule>();
            return Task.CompletedTask;
        }

        public override void Configure(IRegistrationBuilder builder)
        {
            // A single scoped registration serves both IHttpContext and IRequestContextProvider,
            // so each lifetime scope resolves its own adapter.
            builder.Register<HttpContextAdapter>().As<IHttpContext>()
                .As<IRequestContextProvider>()
                .Scoped();

            builder.Register<HttpContextCommandDispatcher>()
                .As<IHttpContextCommandDispatcher>()
                .Singleton();

            builder.Register<HttpCommandRouteMap>()
                .As<IRouteSource>()
                .Singleton();
        }

        protected void SetupWebHostBuilder(IWebHostBuilder webHostBuilder)
        {
            // The null-conditional call skips modules that do not implement
            // IWebHostBuilderInitializer. The string names this step for Each.
            StartupModules.Instance.Each(x =>
                    (x as IWebHostBuilderInitializer)?.InitializeWebHostBuilder(webHostBuilder),
                "InitializeWebHostBuilder");
        }

        public void InitializeHostBuilder(IHostBuilder builder)
        {
            builder.ConfigureWebHostDefaults(x => SetupWebHostBuilder(x));
        }
    }
}
