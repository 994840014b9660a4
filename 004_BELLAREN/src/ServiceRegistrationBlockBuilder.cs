using Autofac;
using BELLAREN.Infrastructure.IoC;
using System;

/// <summary>
/// IS is the implementation and IT the service it is exposed as.
/// </summary>
internal class ServiceRegistrationBlockBuilder<IS, IT> : IRegistrationBlockBuilder
{
    private readonly ContainerBuilder _builder;

    public ServiceRegistrationBlockBuilder(ContainerBuilder builder)
    {
        _builder = builder;
    }

    public IRegistrationBlockBuilder As<TAs>(string name = null)
    {
        // Only one service can be chosen; a second As call throws.
        throw new NotSupportedException();
    }

    public void Singleton()
    {
        _builder.RegisterType<IS>().As<IT>().SingleInstance();
    }

    public void Scoped()
    {
        _builder.RegisterType<IS>().As<IT>().InstancePerLifetimeScope();
    }

    public void ExternallyOwned()
    {
        _builder.RegisterType<IS>().As<IT>().ExternallyOwned();
    }

    public void AsImplementedInterfaces()
    {
        // Exposes IS as IT and also as every interface it implements.
        _builder.RegisterType<IS>().As<IT>().AsImplementedInterfaces();
    }
}
