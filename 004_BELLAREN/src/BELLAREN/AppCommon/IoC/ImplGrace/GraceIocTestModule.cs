/*
 * Adapts a Grace export locator scope to the Microsoft dependency injection abstractions, nested
 * in a startup module whose Configure adds no registrations. The scope factory opens a child
 * lifetime scope on each CreateScope call and wraps it. That wrapper takes its service provider
 * from the child, so the services it hands out come from the child scope and are released with it.
 * The provider adapter and the factory keep the scope they are given and never dispose it.
 */
using Grace.DependencyInjection;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.IoC;
using Microsoft.Extensions.DependencyInjection;
using System;

namespace BELLAREN.AppCommon.IoC.ImplGrace
{
    /// <summary>
    /// Публичный модуль регистрации интерфейсов для работы с Grace
    /// </summary>
    public class GraceIocTestModule : StartupModuleBase
    {
        #region Implement of IoCModuleBase

        public override string Name => "Grace контейнер-конфигуратор IOC";

        public override void Configure(IRegistrationBuilder builder)
        {

        }
        #endregion

        #region Converting Grace to Microsoft
        /// <summary>
        /// Провайдер
        /// </summary>
        internal class ServiceProviderAdapter : IServiceProvider, ISupportRequiredService
        {
            readonly IExportLocatorScope _locatorService;

            public ServiceProviderAdapter(IExportLocatorScope locatorService)
            {
                _locatorService = locatorService;
            }

            public object GetRequiredService(Type serviceType)
            {
                // Required lookup goes through Locate, so an unregistered type surfaces as a Grace
                // error rather than a null result.
                return _locatorService.Locate(serviceType);
            }

            public object GetService(Type serviceType)
            {
                // TryLocate leaves result at its default when the type cannot be located, so
                // GetService returns null in that case.
                _locatorService.TryLocate(serviceType, out var result);
                return result;
            }
        }

        internal class ServiceScopeFactory : IServiceScopeFactory
        {
            readonly IExportLocatorScope _locatorService;

            public ServiceScopeFactory(IExportLocatorScope locatorService)
            {
                _locatorService = locatorService;
            }

            public IServiceScope CreateScope()
            {
                // Each call opens a new child lifetime scope, and ownership passes to the returned
                // ServiceScope, which disposes it.
                var sub = _locatorService.BeginLifetimeScope();

                return new ServiceScope(sub);
            }
        }

        private class ServiceScope : IServiceScope
        {
            readonly IExportLocatorScope _scope;
            bool _disposed;
            readonly IServiceProvider _serviceProvider;

            public ServiceScope(IExportLocatorScope scope)
            {
                _scope = scope;
                // The child scope must be able to locate IServiceProvider, and the provider
                // resolved here belongs to the child rather than the parent.
                _serviceProvider = _scope.Locate<IServiceProvider>();
            }

            public IServiceProvider ServiceProvider => _serviceProvider;

            protected virtual void Dispose(bool disposing)
            {
                if (!_disposed)
                {
                    _disposed = disposing;
                    if (disposing)
                    {
                        _scope.Dispose();
                    }
                }
            }

            public void Dispose()
            {
                Dispose(true);
            }
        }

        #endregion
    }
}
