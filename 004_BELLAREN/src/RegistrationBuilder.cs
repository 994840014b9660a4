using System;
using Grace.DependencyInjection;
using BELLAREN.Infrastructure.IoC;

/// <summary>
/// A concrete class for allowing registration via the IRegistrationBuilder interface.
/// </summary>
internal class RegistrationBuilder : IRegistrationBuilder
{
    /// <summary>
    /// This block is only usable inside the Configure callback that supplied it.
    /// </summary>
    private readonly IExportRegistrationBlock registrationBlock;

    /// <summary>
    /// Create an instance with a Grace IExportRegistrationBlock.
    /// </summary>
    /// <param name="registrationBlock">A Grace IExportRegistrationBlock</param>
    public RegistrationBuilder(IExportRegistrationBlock registrationBlock)
    {
        this.registrationBlock = registrationBlock;
    }

    /// <summary>
    /// Register a class(type) with the container.
    /// </summary>
    /// <typeparam name="TImplementation">The type to register with the container.</typeparam>
    /// <returns>An interface for further configuration</returns>
    public IRegistrationBlockBuilder Register<TImplementation>()
    {
        // Each call starts a new export, so registering one type twice gives two strategies.
        return new RegistrationBlockBuilder<TImplementation>(
            this.registrationBlock.Export<TImplementation>());
    }

    /// <summary>
    /// Attaches a service to the current export strategy to allow for retrieving objects based on service location.
    /// </summary>
    /// <param name="registeredType">The specific registered type that is being attached to.</param>
    public void RegisterInstanceAs<TRegistered>(TRegistered registeredType)
    {
        // The instance is exported as its static type argument TRegistered, not as its runtime
        // type.
        this.registrationBlock.ExportInstance(registeredType).As<TRegistered>();
    }

    /// <summary>
    /// Register a class(type) with the container.
    /// </summary>
    /// <typeparam name="TImplementationFactory">The type to register with the container.</typeparam>
    /// <param name="factory">A func that will generate the type to register with the container.</param>
    /// <returns>An interface for further configuration</returns>
    public IImplementationFactoryBuilder Register<TImplementationFactory>(Func<IContainerScope, TImplementationFactory> factory)
    {
        return new ImplementationFactoryBuilder<TImplementationFactory>(this.registrationBlock, factory);
    }
}
