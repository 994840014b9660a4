using Autofac;
using Autofac.Builder;
using BELLAREN.Infrastructure.IoC;

/// <summary>
/// IS is the implementation and IT the service it is exposed as.
/// </summary>
internal class ServiceRegistrationBlockBuilder<IS, IT> : IRegistrationBlockBuilder
{
    /// <summary>
    /// The registration that As&lt;IT&gt; started; further As calls and the lifetime change it.
    /// Without a lifetime call it stays registered with a new instance per resolve.
    /// </summary>
    private readonly IRegistrationBuilder<IS, ConcreteReflectionActivatorData, SingleRegistrationStyle> _registration;

    public ServiceRegistrationBlockBuilder(IRegistrationBuilder<IS, ConcreteReflectionActivatorData, SingleRegistrationStyle> registration)
    {
        _registration = registration;
    }

    public IRegistrationBlockBuilder As<TAs>(string name = null)
    {
        // Each As call adds one more service to the same registration.
        if (string.IsNullOrWhiteSpace(name))
            _registration.As<TAs>();
        else
            _registration.Keyed<TAs>(name);
        return this;
    }

    public void Singleton()
    {
        _registration.SingleInstance();
    }

    public void Scoped()
    {
        _registration.InstancePerLifetimeScope();
    }

    public void ExternallyOwned()
    {
        _registration.ExternallyOwned();
    }

    public void AsImplementedInterfaces()
    {
        // Exposes IS as IT and also as every interface it implements.
        _registration.AsImplementedInterfaces();
    }
}
