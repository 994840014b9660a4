/*
 * One link in a chain of module interceptors. UpgradeAsync hands its interceptor an upgrade
 * delegate. Until Consume is called, that delegate is the raw module upgrade; after Consume, it
 * calls the next runner with the same scope, module and upgrade, so each interceptor wraps the
 * next.
 */
using System;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.Migrations;
using BELLAREN.Infrastructure.Migrations.Interceptors;

/// <inheritdoc />
internal class ModuleUpgradeInterceptorChain : IUpgradeModuleRunner, IConsumer<IUpgradeModuleRunner> {
    private readonly IMigrationModuleInterceptor _interceptor;

    /// <summary>
    /// Turns the scope, module and upgrade into the delegate given to the interceptor; Consume
    /// replaces it.
    /// </summary>
    private Func<IContainerScope, IUpgradeModuleDescriptor, Func<Task>, Func<Task>> _upgradeDelegate;
    private IUpgradeModuleRunner? _state;

    /// <summary>
    /// Конструктор.
    /// </summary>
    /// <param name="interceptor">Перехватчик процесса апгрейда БД.</param>
    public ModuleUpgradeInterceptorChain(IMigrationModuleInterceptor interceptor) {
        _interceptor = interceptor;
        _upgradeDelegate = new Func<IContainerScope, IUpgradeModuleDescriptor, Func<Task>, Func<Task>>((_,
            _,
            upgrade) => upgrade);
    }

    /// <inheritdoc />
    public Task UpgradeAsync(IContainerScope scope, IUpgradeModuleDescriptor module, Func<Task> upgrade) =>
        _interceptor.Upgrade(scope, module, _upgradeDelegate(scope, module, upgrade));

    /// <inheritdoc />
    public void Consume(IUpgradeModuleRunner state) {
        _state = state;
        // The inner lambda reads _state when it is invoked, not when it is built, so the latest
        // Consume call decides the next link.
        _upgradeDelegate = new Func<IContainerScope, IUpgradeModuleDescriptor, Func<Task>, Func<Task>>((
            scope,
            module,
            upgrade) => () => _state!.UpgradeAsync(scope, module, upgrade));
    }
}
