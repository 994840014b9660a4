using System;
using Grace.DependencyInjection;
using BELLAREN.Infrastructure.IoC;
using Microsoft.Extensions.DependencyInjection;

/// <summary>
/// Обертка над GracIoC контейнером для поддержки интерфейса IContainerScope приложения
/// </summary>
internal class GraceContainerScope : IContainerScope
{
    private IServiceProvider _serviceProvider;

    public GraceContainerScope(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }


    /// <summary>
    /// The provider is set to null after disposal, so any later call on this scope throws
    /// NullReferenceException.
    /// </summary>
    public void Dispose()
    {
        var disposeable = _serviceProvider as IDisposable;
        disposeable?.Dispose();
        _serviceProvider = null;
    }

    /// <summary>
    /// Получение экземпляра любого типа из ioc-корня
    /// </summary>
    public object Resolve(Type serviceType, string name = null)
    {
        // An empty or whitespace name counts as no name, and the plain provider lookup is used.
        if (string.IsNullOrWhiteSpace(name))
        {
            return _serviceProvider.GetService(serviceType);
        }
        // Keyed lookups go through Grace's IExportLocatorScope, because IServiceProvider cannot
        // take a key.
        return _serviceProvider.GetService<IExportLocatorScope>().Locate(serviceType, withKey: name);
    }

    /// <summary>
    /// Проверка регистрации типа. Делается в ioc-контейнере, которому передается инстанс созданного сервиса.
    /// </summary>
    public bool IsRegistered(Type serviceType, string name = null)
    {
        return string.IsNullOrWhiteSpace(name)? _serviceProvider.GetService<IExportLocatorScope>().CanLocate(serviceType): _serviceProvider.GetService<IExportLocatorScope>().CanLocate(serviceType, key: name);
    }

    /// <summary>
    /// Получение сервиса через контейнер приложения
    /// </summary>
    /// <typeparam name="TService"></typeparam>
    /// <param name="name"></param>
    /// <returns></returns>
	public TService Resolve<TService>(string name = null)
    {
        if (string.IsNullOrWhiteSpace(name))
        {
            var provider = _serviceProvider as IServiceProvider;
            return provider.GetService<TService>();
        }
        return _serviceProvider.GetService<IExportLocatorScope>().Locate<TService>(withKey: name);
    }

    /// <summary>
    /// Проверка регистрации типа. Делается в ioc-контейнере, которому передается инстанс созданного сервиса.
    /// </summary>
    public bool IsRegistered<TService>(string name = null)
    {
        return IsRegistered(typeof(TService), name);
    }

    /// <summary>
    /// Создание нового scope
    /// </summary>
    /// <returns></returns>
    public IContainerScope CreateScope()
    {
        // A child scope is created through the Microsoft scope extension and wrapped again, so it
        // can be disposed on its own.
        var sub = _serviceProvider.CreateScope().ServiceProvider;
        return new GraceContainerScope(sub);
    }

    /// <summary>
    /// Попытка получения зарегистрированного типа
    /// </summary>
    public bool TryResolve<TService>(out TService serv)
    {
        try
        {
            // This returns false when GetService gives null for an unregistered type or when
            // it throws.
            serv = _serviceProvider.GetService<TService>();
            return serv != null;
        }
        catch { }

        serv = default(TService);
        return false;
    }

    /// <summary>
    /// Попытка получения зарегистрированного типа
    /// </summary>
    public object TryResolve(Type serviceType)
    {
        // Exceptions are swallowed, so a failed resolve and an unregistered type both give null.
        try
        {
            return _serviceProvider.GetService(serviceType);
        }
        catch { }
        return null;
    }

}
