using System;
using Grace.DependencyInjection;
using BELLAREN.Infrastructure.IoC;

/// <summary>
/// A concrete class which wraps the FluentExportAndExportFactoryConfiguration to the IImplementationFactoryBuilder
/// interface.
/// </summary>
/// <typeparam name="TExport">The specific type of the export strategy being built.</typeparam>
internal class ImplementationFactoryBuilder<TExport> : IImplementationFactoryBuilder
{
    private readonly IFluentExportInstanceConfiguration<TExport> fluent;

    /// <summary>
    /// Create a new instance with Grace's IExportRegistrationBlock and a factory.
    /// </summary>
    /// <param name="registrationBlock">A Grace IExportRegistrationBlock</param>
    /// <param name="factory">A func that creates the exported instance.</param>
    public ImplementationFactoryBuilder(IExportRegistrationBlock registrationBlock, Func<IContainerScope, TExport> factory)
    {
        // The factory gets the resolving scope as an IContainerScope, and the export is registered
        // as TExport itself.
        this.fluent = registrationBlock.ExportFactory<IContainerScope, TExport>(factory).As<TExport>();
    }

    /// <summary>
    /// Indicates that there will be one instance of the strategy per all locations.
    /// </summary>
    public void Singleton()
    {
        this.fluent.Lifestyle.Singleton();
    }
}
