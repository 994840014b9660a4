/*
 * Swagger startup module. It registers SwaggerInitializer as the singleton ISwaggerInitializer,
 * returns that initializer's GetSwaggerData task from RunAsync, and adds SwaggerMiddleware to the
 * ASP.NET pipeline so the Swagger files and changelog are served.
 */
using System.Threading.Tasks;
using BELLAREN.Infrastructure.AspNetCore;
using BELLAREN.Infrastructure.IoC;
using Microsoft.AspNetCore.Builder;

namespace BELLAREN.Infrastructure.Swagger
{
    public class SwaggerStartupModule : StartupModuleBase, IApplicationBuilderModule
    {
        public override string Name => "SwaggerStartupModule";
        public override int? Order => 60;

        public override Task RunAsync(IStartupContext context)
        {
            return context.Container.Resolve<ISwaggerInitializer>().GetSwaggerData();
        }

        public override void Configure(IRegistrationBuilder builder)
        {
            builder.Register<SwaggerInitializer>().As<ISwaggerInitializer>().Singleton();
        }

        public void ConfigureAspNetApp(IApplicationBuilder app)
        {
            app.UseMiddleware<SwaggerMiddleware>();
        }
    }
}
