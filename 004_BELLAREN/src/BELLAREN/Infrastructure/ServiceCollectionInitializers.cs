using Microsoft.Extensions.DependencyInjection;

namespace BELLAREN.Infrastructure
{
    /// <summary>
    /// A startup module that adds services to the host's service collection.
    /// </summary>
    public interface IServiceCollectionInitializer
    {
        void InitializeServiceCollection(IServiceCollection services);
    }

    /// <summary>
    /// A startup module that is told about the container and the web host's service collection.
    /// </summary>
    public interface IServiceCollectionInitialized
    {
        void ConfigureContainer(object container);

        void AfterInitializeServiceCollection(IServiceCollectionContext context);
    }

    public interface IServiceCollectionContext
    {
        IServiceCollection Services { get; }
    }
}
