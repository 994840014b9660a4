/*
 * Starts a type registration for IS on the ContainerBuilder. As hands the new registration to
 * ServiceRegistrationBlockBuilder, so further chained calls change that same registration.
 */
using Autofac;
using Autofac.Builder;
using BELLAREN.Infrastructure.IoC;

internal class TypeRegistrationBlockBuilder<IS> : IRegistrationBlockBuilder
{
    private readonly ContainerBuilder _builder;

    public TypeRegistrationBlockBuilder(ContainerBuilder builder)
    {
        _builder = builder;
    }

    public IRegistrationBlockBuilder As<TAs>(string name = null)
    {
        // A name makes a keyed registration, resolved by that name; a whitespace name counts as
        // none, as in the container's lookups.
        var registration = _builder.RegisterType<IS>();
        return new ServiceRegistrationBlockBuilder<IS, TAs>(string.IsNullOrWhiteSpace(name)
            ? registration.As<TAs>()
            : registration.Keyed<TAs>(name));
    }

    /// <summary>
    /// Called without As, this method and the next two each add a new registration of IS under its
    /// own type, separate from any registration made by As.
    /// </summary>
    public void Singleton()
    {
        _builder.RegisterType<IS>().SingleInstance();
    }

    public void Scoped()
    {
        _builder.RegisterType<IS>().InstancePerLifetimeScope();
    }

    public void ExternallyOwned()
    {
        _builder.RegisterType<IS>().ExternallyOwned();
    }

    public void AsImplementedInterfaces()
    {
        // Exposes IS under every interface it implements rather than under its own type.
        _builder.RegisterType<IS>().AsImplementedInterfaces();
    }
}
