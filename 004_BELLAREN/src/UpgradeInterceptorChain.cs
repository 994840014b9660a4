/*
 * Chains whole-upgrade interceptors using the same pattern as the module chain. The link never
 * given a successor passes the real upgrade to its interceptor, while the other links pass a
 * delegate that calls the next IScopedInvoker.
 */
using System;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.Migrations.Interceptors;

/// <inheritdoc />
internal class UpgradeInterceptorChain : IScopedInvoker, IConsumer<IScopedInvoker> {
    private readonly IMigrationInterceptor _interceptor;

    private Func<IContainerScope, Func<Task>, Func<Task>> _upgradeDelegate;
    private IScopedInvoker? _state;

    /// <summary>
    /// Конструктор.
    /// </summary>
    /// <param name="interceptor">Перехватчик процесса апгрейда БД.</param>
    public UpgradeInterceptorChain(IMigrationInterceptor interceptor) {
        _interceptor = interceptor;
        // Identity default: without a successor, the interceptor receives the upgrade unchanged.
        _upgradeDelegate = new Func<IContainerScope, Func<Task>, Func<Task>>((_, upgrade) => upgrade);
    }

    /// <inheritdoc />
    public Task UpgradeAsync(IContainerScope scope, Func<Task> upgrade) =>
        _interceptor.Upgrade(scope, _upgradeDelegate(scope, upgrade));

    /// <inheritdoc />
    public void Consume(IScopedInvoker state) {
        _state = state;
        // For links A→B, A's interceptor invoking this delegate runs B.UpgradeAsync, which hands
        // B's interceptor either the original upgrade or the next link.
        _upgradeDelegate = new Func<IContainerScope, Func<Task>, Func<Task>>((scope, upgrade) =>
            () => _state!.UpgradeAsync(scope, upgrade));
    }
}
