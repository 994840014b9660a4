/*
 * Wraps an IServiceCollection so that Startup can hand it to modules through
 * IServiceCollectionContext during AfterInitializeServiceCollection.
 */
using BELLAREN.Infrastructure;
using Microsoft.Extensions.DependencyInjection;

internal class ServiceCollectionContext : IServiceCollectionContext
{
    private readonly IServiceCollection _services;

    public ServiceCollectionContext(IServiceCollection services)
    {
        _services = services;
    }

    public IServiceCollection Services => _services;
}
