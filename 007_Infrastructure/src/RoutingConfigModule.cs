using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.AspNetCore;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

/// <summary>
/// Startup module added by <see cref="BELLAREN.Infrastructure.AspNetCore.AspNetRoutingStartupModule"/>:
/// the cross-origin policy (<see cref="ICorsPolicy"/>, the "Cors" section of the host's
/// configuration) for every route.
/// </summary>
internal class RoutingConfigModule : StartupModuleBase, IServiceCollectionInitializer, IApplicationBuilderModule
{
    public override string Name => "RoutingConfigModule";

    /// <summary>
    /// After routing (100) and before the endpoints (200).
    /// </summary>
    public override int? Order => 150;

    public void InitializeServiceCollection(IServiceCollection services)
    {
        services.AddCors();
        services.AddSingleton<ICorsPolicy>(x =>
            x.GetRequiredService<IConfiguration>().GetSection("Cors").Get<ConfiguredCorsPolicy>() ?? new ConfiguredCorsPolicy());
    }

    public void ConfigureAspNetApp(IApplicationBuilder app)
    {
        var policy = app.ApplicationServices.GetRequiredService<ICorsPolicy>();
        app.UseCors(x => x.WithMethods(policy.Methods).WithHeaders(policy.Headers).WithOrigins(policy.Origins));
    }
}

/// <summary>
/// The "Cors" section of the configuration; "*" in a list allows any value.
/// </summary>
internal class ConfiguredCorsPolicy : ICorsPolicy
{
    public string[] Methods { get; set; } = new string[0];
    public string[] Headers { get; set; } = new string[0];
    public string[] Origins { get; set; } = new string[0];
}
