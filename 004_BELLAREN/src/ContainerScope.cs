/*
 * Wraps one Autofac lifetime scope with the same resolve, registration check and TryResolve logic
 * as the root container adapter. Disposing it ends that scope along with the instances Autofac
 * tracks in it.
 */
using Autofac;
using BELLAREN.Infrastructure.IoC;
using System;

internal class ContainerScope : IContainerScope
{
    private readonly ILifetimeScope _scope;

    public ContainerScope(ILifetimeScope scope)
    {
        _scope = scope;
    }

    public void Dispose()
    {
        _scope?.Dispose();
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

    public IContainerScope CreateScope()
    {
        // The child is a new Autofac scope nested in this one; the caller owns it and must dispose
        // it.
        return new ContainerScope(_scope.BeginLifetimeScope());
    }

    public bool TryResolve<TService>(out TService service)
    {
        // Any exception while resolving, such as a throwing constructor, is swallowed and reported
        // as false with service set to default.
        try
        {
            object obj = null;
            _scope.TryResolve(typeof(TService), out obj);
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
            // Returns null both when the type is not registered and when resolution throws.
            _scope.TryResolve(serviceType, out obj);
            return obj;
        }
        catch
        {
        }


        return null;
    }
}
