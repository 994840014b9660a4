/*
 * Registers a factory delegate as service IS, optionally as one shared instance.
 */
using Autofac;
using Autofac.Builder;
using BELLAREN.Infrastructure.IoC;
using System;

internal class FactoryRegistrationBuilder<IS> : IImplementationFactoryBuilder
{
    private readonly IRegistrationBuilder<IS, SimpleActivatorData, SingleRegistrationStyle> _registration;

    public FactoryRegistrationBuilder(ContainerBuilder builder, Func<IContainerScope, IS> factory)
    {
        // The factory receives the IContainerScope of the scope that resolves it; without
        // Singleton, it runs on every resolve.
        _registration = builder.Register(c => factory(c.Resolve<IContainerScope>())).As<IS>();
    }

    public void Singleton()
    {
        _registration.SingleInstance();
    }
}
