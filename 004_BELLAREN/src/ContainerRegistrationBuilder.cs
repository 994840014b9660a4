/*
 * Wraps an Autofac ContainerBuilder so modules register types, instances and factories through the
 * application's own builder interfaces.
 */
using Autofac;
using BELLAREN.Infrastructure.IoC;
using System;

internal class ContainerRegistrationBuilder : IRegistrationBuilder
{
    private readonly ContainerBuilder _builder;

    public ContainerRegistrationBuilder(ContainerBuilder builder)
    {
        _builder = builder;
    }

    public IRegistrationBlockBuilder Register<IS>()
    {
        return new TypeRegistrationBlockBuilder<IS>(_builder);
    }

    public void RegisterInstanceAs<TAs>(TAs instance)
    {
        // RegisterInstance requires a reference type, so the instance goes in as object, and
        // As<TAs> makes it resolvable as TAs.
        object obj = instance;
        _builder.RegisterInstance(obj).As<TAs>();
    }

    public IImplementationFactoryBuilder Register<IS>(Func<IContainerScope, IS> factory)
    {
        return new FactoryRegistrationBuilder<IS>(_builder, factory);
    }
}
