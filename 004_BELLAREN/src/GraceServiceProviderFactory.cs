using System;
using Grace.DependencyInjection;
using Grace.DependencyInjection.Extensions;
using Microsoft.Extensions.DependencyInjection;

/// <summary>
/// Фабрика контейнера серрвис-провайдера
/// </summary>
internal class GraceServiceProviderFactory : IServiceProviderFactory<IInjectionScope>
{
    private readonly IInjectionScopeConfiguration _configuration;

    public GraceServiceProviderFactory(IInjectionScopeConfiguration configuration)
    {
        _configuration = configuration ?? new InjectionScopeConfiguration();
    }

    /// <summary>
    /// Создает контейнер с зарегистрированными зависимостями
    /// </summary>
    /// <param name="services">Коллекция закрегистрированных зависимостей Microsoft</param>
    /// <returns>Контейнер зависимостей</returns>
    public IInjectionScope CreateBuilder(IServiceCollection services)
    {
        var dependencyInjectionContainer = new DependencyInjectionContainer(_configuration);

        // Populate copies the Microsoft service registrations into the Grace container.
        dependencyInjectionContainer.Populate(services);
        return dependencyInjectionContainer;
    }

    /// <summary>
    /// Создает сервис-провайдер на основе контейнера зависимостей.
    /// Сервис-провайдер возвращает зависимости для объекта по его типу.
    /// </summary>
    /// <param name="dependencyInjectionContainer">Контейнер зависимостей</param>
    /// <returns>Поставщик сервисов на основе указанных зависимостей</returns>
    public IServiceProvider CreateServiceProvider(IInjectionScope dependencyInjectionContainer)
    {
        // The provider is located from the container itself, so it resolves from that container's
        // registrations.
        return dependencyInjectionContainer.Locate<IServiceProvider>();
    }
}
