using System;
using System.Collections.Generic;
using System.Linq;
using FluentMigrator.Runner.Processors;
using GraceD = Grace.DependencyInjection;
using Grace.DependencyInjection;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.Logging;
using Microsoft.Extensions.DependencyInjection;

/// <summary>Wraps a Grace dependency injection container behind an IContainer.</summary>
internal class GraceContainerAdapter : IContainer, IResolver, IDisposable
{
    /// <summary>
    /// The logger is shared by every adapter instance because it is static.
    /// </summary>
    private static ILogger log = LogManager.Get(StringTable.GetString(16743));

    internal readonly DependencyInjectionContainer container;

    #region Constructors

    public GraceContainerAdapter(DependencyInjectionContainer container)
    {
        this.container = container;
    }

    #endregion Constructors

    #region IContainer Members

    /// <summary>
    /// Gets the types registered for a service type.
    /// </summary>
    /// <param name="serviceType">The service type to get the registered types for.</param>
    public IList<Type> GetRegisteredTypes(Type serviceType)
    {
        // Grace yields null when nothing was ever registered for the service type, so null is
        // returned rather than an empty list.
        var locateHolder = this.container.StrategyCollectionContainer.GetActivationStrategyCollection(serviceType);
        return locateHolder?.GetStrategies().Select(xs => xs.ActivationType).ToList();
    }

    /// <summary>
    /// Configures the container using registration methods available from the IRegistrationBuilder.
    /// </summary>
    /// <param name="configurationAction">A method which takes a IRegistrationBuilder as a parameter for configuring
    /// the container.</param>
    public void Configure(Action<IRegistrationBuilder> configurationAction)
    {
       // The action runs inside Grace's registration block, so registrations made through the
       // builder belong to this single Configure call.
       this.container.Configure(registrationBlock =>
        {
            log.Trace(StringTable.GetString(22354));
            var graceRegistrationBlock = new RegistrationBuilder(registrationBlock);
            configurationAction(graceRegistrationBlock);
        });
    }

    /// <summary>
    /// Creates a new context that can limit the lifetiime of object instances created through it.
    /// </summary>
    /// <returns>A new context for interface</returns>
    public IContainerScope CreateScope()
    {
        // The scope wraps the provider of a Microsoft service scope, so services resolved through
        // it follow that scope's lifetime.
        return new GraceContainerScope(this.container.Locate<IServiceScopeFactory>().CreateScope().ServiceProvider);
    }

    /// <summary>
    /// Compares against interface services available within the container and activates and returns an instance of the
    /// service type specified.
    /// </summary>
    /// <param name="serviceType">The type of the service to locate.</param>
    /// <param name="key">An optional name associated with the service.</param>
    /// <returns>An activated instance if it could locate the requested service and dependencies.</returns>
    public object Resolve(Type serviceType, string key = null)
    {
        // A null, empty or whitespace key is treated as no key, so whitespace keys never reach a
        // keyed lookup.
        return string.IsNullOrWhiteSpace(key) ? container.Locate(serviceType) : ((IExportLocatorScope)container).Locate(serviceType, null, null, key);
    }

    /// <summary>
    /// Determines if a type is registered for a certain service type.
    /// </summary>
    /// <param name="serviceType">The service type to test for.</param>
    /// <param name="key">An optional key.</param>
    /// <returns>True if the type is registered for the service type otherwise false.</returns>
    public bool IsRegistered(Type serviceType, string key = null)
    {
        // Uses the same key rule as Resolve, so a whitespace key checks the unkeyed registration.
        return string.IsNullOrWhiteSpace(key) ? container.CanLocate(serviceType) : container.CanLocate(serviceType, null, key);
    }

    /// <summary>
    /// Compares against interface services available within the container and activates and returns an instance of the
    /// service type specified.
    /// </summary>
    /// <returns>An activated instance if it could locate the requested service and dependencies.</returns>
    /// /// <param name="key">An optional key.</param>
    public TService Resolve<TService>(string key = null)
    {
        return string.IsNullOrWhiteSpace(key) ? container.Locate<TService>() : container.Locate<TService>(null, null, key);
    }

    /// <summary>
    /// Determines if a type is registered for a certain service type.
    /// </summary>
    /// <typeparam name="TService">The service type to test for.</typeparam>
    /// <param name="service">The output service if it is resolvable.</param>
    /// <returns>True if the type is registered for the service type otherwise false.</returns>
    public bool TryResolve<TService>(out TService service)
    {
        // Grace is asked with no key, so an unresolvable type yields false and a default service.
        return container.TryLocate(out service);
    }

    /// <summary>
    /// Determines if a type is registered for a certain service type.
    /// </summary>
    /// <typeparam name="TService">The service type to test for.</typeparam>
    /// <param name="key">An optional key.</param>
    /// <returns>True if the type is registered for the service type otherwise false.</returns>
    public bool IsRegistered<TService>(string key = null)
    {
        // Forwards to the Type overload so both overloads follow the same key rule.
        return this.IsRegistered(typeof(TService), key);
    }

    public object TryResolve(Type type)
    {
        return this.container.LocateOrDefault(type, null);
    }

    #endregion IContainer Members

    #region IDisposable Members

    /// <summary>
    /// The wrapped container is not disposed here, so whoever created it still has to dispose it.
    /// </summary>
    public void Dispose()
    {
    }

    #endregion IDisposable Members
}
