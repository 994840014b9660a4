/*
 * Middleware that stores the current HttpContext on the request-scoped IHttpContext service before
 * passing control on, so code resolved later in the request can reach it.
 */
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.AspNetCore;
using BELLAREN.Infrastructure.Logging;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

internal class SetHttpContextModule : StartupModuleBase, IApplicationBuilderModule
{
    public override string Name => "SetHttpContextMiddleware";
    public override int? Order => 5;

    public void ConfigureAspNetApp(IApplicationBuilder app)
    {
        app.Use(async (httpContext, next) => {
                // The service is filled in only when it is also the global IHttpContextAccessor.
                // When IHttpContext is unregistered, GetService returns null, the pattern fails,
                // and the request continues unchanged.
                if (httpContext.RequestServices.GetService<IHttpContext>() is global::IHttpContextAccessor httpContextAccessor)
                    httpContextAccessor.HttpContext = httpContext;
                await next.Invoke();
        });
    }

    private static ILogger logger = LogManager.Get("SetHttpContextMiddleware");
}
