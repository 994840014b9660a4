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
        // The name argument is ignored; the registration is unnamed.
        return new ServiceRegistrationBlockBuilder<IS, TAs>(_builder);
    }

    public void Singleton()
    {
        // Every call adds a separate registration; calling two of these methods registers IS
        // twice.
        _builder.RegisterType<IS>().SingleInstance();
    }

    public void Scoped()
    {
        // One instance per lifetime scope, disposed with that scope.
        _builder.RegisterType<IS>().InstancePerLifetimeScope();
    }

    public void ExternallyOwned()
    {
        // The container never disposes these instances; the caller owns them.
        _builder.RegisterType<IS>().ExternallyOwned();
    }

    public void AsImplementedInterfaces()
    {
        _builder.RegisterType<IS>().AsImplementedInterfaces();
    }
}
