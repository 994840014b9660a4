/*
 * Connects a list of migration interceptors to the lifecycle hook steps. The pre-upgrade and end
 * steps call each interceptor in turn. The execute step wraps the upgrade in a chain that is built
 * once, in the constructor, from the same list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.Migrations.Interceptors;

/// <inheritdoc />
internal class InterceptorRunner : ILifecycleHook {
    private readonly IScopedInvoker? _chain;
    private readonly IReadOnlyList<IMigrationInterceptor> _interceptors;

    /// <summary>
    /// Конструктор.
    /// </summary>
    /// <param name="interceptorProvider">Поставщик перехватчиков процесса обновления БД.</param>
    /// <param name="chainBuilder">Построитель цепочки перехватчиков.</param>
    public InterceptorRunner(
        IMigrationInterceptorProvider interceptorProvider,
        ICollectionBuilder<IMigrationInterceptor, IScopedInvoker> chainBuilder) {
        _interceptors = interceptorProvider.GetInterceptors();
        // Build may return null, and ExecuteAsync then calls the upgrade delegate directly.
        _chain = chainBuilder.Build(_interceptors);
    }

    /// <inheritdoc />
    public async Task PreUpgradeAsync(IContainerScope scope) {
        // Each call is awaited before the next starts, so interceptors run one at a time in the
        // provider's order, and an exception stops the remaining ones.
        foreach (IMigrationInterceptor interceptor in _interceptors) {
            await interceptor.PreUpgrade(scope);
        }
    }

    /// <inheritdoc />
    public async Task EndAsync(IContainerScope scope) {
        foreach (IMigrationInterceptor interceptor in _interceptors) {
            await interceptor.PostUpgrade(scope);
        }
    }

    /// <inheritdoc />
    public Task ExecuteAsync(IContainerScope scope, Func<Task> upgrade) {
        if (_chain != null) {
            return _chain.UpgradeAsync(scope, upgrade);
        }

        return upgrade();
    }
}
