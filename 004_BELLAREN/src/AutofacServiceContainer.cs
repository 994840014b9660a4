/*
 * Adapts one Autofac lifetime scope to the application's container interfaces by forwarding every
 * resolve, registration check and child-scope call to it. A blank or whitespace name means an
 * unnamed lookup, and any other name goes to Autofac's named or keyed lookup. The TryResolve forms
 * turn both a missing service and any exception into null or false, while Resolve lets Autofac's
 * exceptions through.
 */
using Autofac;
using Autofac.Extensions.DependencyInjection;
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.IocAutofac;
using System;
using System.Collections.Generic;
using System.Linq;
using IContainer = BELLAREN.Infrastructure.IoC.IContainer;

internal class AutofacServiceContainer : IContainer, IContainerAccess, IBellarenAutofacContainer
{
    private readonly ILifetimeScope _scope;

    public AutofacServiceContainer(IServiceProvider serviceProvider)
    {
        // Only an AutofacServiceProvider carries a lifetime scope, so any other provider makes
        // construction throw.
        if (!(serviceProvider is AutofacServiceProvider container))
            throw new InvalidOperationException("Container is invalid.");

        _scope = container.LifetimeScope;
    }


    public IContainerScope CreateScope()
    {
        return new ContainerScope(_scope.BeginLifetimeScope());
    }

    public bool TryResolve<TService>(out TService service)
    {
        try
        {
            object obj = null;
            _scope.TryResolve(typeof(TService), out obj);
            // The type test also rejects null, so an unregistered service returns false with
            // service set to default.
            if (obj is TService)
            {
                service = (TService)obj;
                return true;
            }
        }
        catch
        {
        }

        service = default(TService);
        return false;
    }

    public object TryResolve(Type serviceType)
    {
        try
        {
            object obj = null;
            _scope.TryResolve(serviceType, out obj);
            return obj;
        }
        catch
        {
        }


        return null;
    }

    public object Resolve(Type serviceType, string name = null)
    {
        if (string.IsNullOrWhiteSpace(name)) return _scope.Resolve(serviceType);

        return _scope.ResolveNamed(name, serviceType);
    }

    public bool IsRegistered(Type serviceType, string name = null)
    {
        if (string.IsNullOrWhiteSpace(name)) return _scope.IsRegistered(serviceType);

        return _scope.IsRegisteredWithName(name, serviceType);
    }

    public TService Resolve<TService>(string name = null)
    {
        if (string.IsNullOrWhiteSpace(name)) return _scope.Resolve<TService>();

        return _scope.ResolveKeyed<TService>(name);
    }

    public bool IsRegistered<TService>(string name = null)
    {
        return IsRegistered(typeof(TService), name);
    }

    public void Dispose()
    {
        _scope?.Dispose();
    }

    /// <summary>
    /// Checks the implementation type of each registration, not the service it is registered as:
    /// any registered class assignable to serviceType is listed, and a class registered twice
    /// appears twice.
    /// </summary>
    public IList<Type> GetRegisteredTypes(Type serviceType)
    {
        return _scope.ComponentRegistry.Registrations
            .Where(r => serviceType.IsAssignableFrom(r.Activator.LimitType))
            .Select(r => r.Activator.LimitType)
            .ToList();
    }

    public void Configure(Action<IRegistrationBuilder> action)
    {
    }

    public IContainer Container => this;
    public ILifetimeScope AutofacContainer => _scope;
}
