/*
 * Registers ASP.NET Core's routing middleware in the request pipeline as a named startup module
 * carrying the order value 100.
 */
using Microsoft.AspNetCore.Builder;

namespace BELLAREN.Infrastructure.AspNetCore.Modules
{
    public class RoutingStartupModule : StartupModuleBase, IApplicationBuilderModule
    {
        public override string Name => "RoutingStartupModule";
        public override int? Order => 100;

        public void ConfigureAspNetApp(IApplicationBuilder app)
        {
            app.UseRouting();
        }
    }
}
