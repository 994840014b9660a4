using System;
using Grace.DependencyInjection;
using BELLAREN.Infrastructure.IoC;

/// <summary>
/// A concrete class which wraps the FluentExportStrategyConfiguration to the IRegistrationBlockBuilder interface.
/// </summary>
/// <typeparam name="TExport">The specific type of the export strategy being built.</typeparam>
internal class RegistrationBlockBuilder<TExport> : IRegistrationBlockBuilder
{
    /// <summary>
    /// Every builder call changes this one export, so the lifestyle and service choices stack on
    /// the same registration.
    /// </summary>
    private readonly IFluentExportStrategyConfiguration<TExport> fluent;

    /// <summary>
    /// Create new instance with the Grace's FluentExportStrategyConfiguration.
    /// </summary>
    /// <param name="fluent">Grace's FluentExportStrategyConfiguration</param>
    public RegistrationBlockBuilder(IFluentExportStrategyConfiguration<TExport> fluent)
    {
        this.fluent = fluent;
    }

    /// <summary>
    /// Indicates a service that should be attached to the current export strategy.
    /// </summary>
    /// <typeparam name="TAs">The specific service type that is being attached.</typeparam>
    /// <param name="key">An optional key.</param>
    public IRegistrationBlockBuilder As<TAs>(string key = null)
    {
        // A whitespace key counts as no key, matching the rule the container adapter uses for
        // lookups.
        if (string.IsNullOrWhiteSpace(key))
        {
            this.fluent.As<TAs>();
        }
        else
        {
            this.fluent.AsKeyed<TAs>(key);
        }

        // Returning this lets callers chain several As calls onto the same export.
        return this;
    }

    /// <summary>
    /// Indicates that the strategy should be attached to all of the interfaces that its type implements excluding
    /// IDisposable.
    /// </summary>
    public void AsImplementedInterfaces()
    {
        // Null is passed as the filter argument.
        this.fluent.ByInterfaces(null);
    }

    /// <summary>
    /// Indicates that the export strategy instance will be an external owned while the scope is still alive.
    /// </summary>
    public void ExternallyOwned()
    {
        this.fluent.ExternallyOwned();
    }

    /// <summary>
    /// Indicates that there will be one instance of the strategy per each child lifetime scope.
    /// </summary>
    public void Scoped()
    {
        // One instance per scope, which is what the Microsoft scoped lifetime means here.
        this.fluent.Lifestyle.SingletonPerScope();
    }

    /// <summary>
    /// Indicates that there will be one instance of the strategy per all locations.
    /// </summary>
    public void Singleton()
    {
        this.fluent.Lifestyle.Singleton();
    }
}
