/*
 * Contract letting a module configure the ASP.NET Core application pipeline.
 */
using Microsoft.AspNetCore.Builder;

namespace BELLAREN.Infrastructure.AspNetCore;

public interface IApplicationBuilderModule
{
    void ConfigureAspNetApp(IApplicationBuilder app);
}
