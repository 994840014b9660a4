/*
 * Runs the database upgrade inside a single container scope. It calls the lifecycle hook's
 * pre-upgrade step, then its execute step wrapped around the per-module upgrade, then its end
 * step, and logs the elapsed time. Each module goes through the before, execute and after calls of
 * the module lifecycle in enumeration order, and every module shares the same scope.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.Migrations;

/// <summary>
/// Выполняет апгрейд БД по модулям.
/// </summary>
internal class MigrationRunner {
    private readonly IEnumerable<IUpgradeModule> _upgradeModules;
    private readonly ILifecycleHook _lifecycleHook;
    private readonly IUpgradeModuleLifecycle _moduleLifecycle;
    private readonly IContainerAccess _containerAccess;

    /// <summary>
    /// Конструктор.
    /// </summary>
    /// <param name="upgradeModules">Последовательность модулей для апгрейда.</param>
    /// <param name="lifecycleHook">Обработчики этапов апгрейда.</param>
    /// <param name="moduleLifecycle">Обработчики этапов апгрейда модуля.</param>
    /// <param name="containerAccess">Доступ к контейнеру.</param>
    public MigrationRunner(
        IEnumerable<IUpgradeModule> upgradeModules,
        ILifecycleHook lifecycleHook,
        IUpgradeModuleLifecycle moduleLifecycle,
        IContainerAccess containerAccess) {
        _upgradeModules = upgradeModules;
        _lifecycleHook = lifecycleHook;
        _moduleLifecycle = moduleLifecycle;
        _containerAccess = containerAccess;
    }

    /// <summary>
    /// Выполнить апгрейд.
    /// </summary>
    public async Task RunAsync() {
        // The stopwatch starts before scope creation, so the logged time includes creating the
        // scope and all three hook steps.
        Stopwatch stopWatch = Stopwatch.StartNew();
        using (IContainerScope scope = _containerAccess.Container.CreateScope()) {
            await _lifecycleHook.PreUpgradeAsync(scope);
            // The upgrade is passed as a delegate rather than started here, so the hook decides
            // when it runs.
            await _lifecycleHook.ExecuteAsync(scope, () => UpgradeAsync(scope));
            // An exception in an earlier step skips this call and the metrics log, but the using
            // block still disposes the scope.
            await _lifecycleHook.EndAsync(scope);

            stopWatch.Stop();
            StartupMetrics.Info(
                "Migration Log/Upgrade finished",
                stopWatch.ElapsedMilliseconds);
        }
    }

    private async Task UpgradeAsync(IContainerScope container) {
        // ReSharper disable once PossibleMultipleEnumeration
        if (_upgradeModules.Any()) {
            // ReSharper disable once PossibleMultipleEnumeration
            foreach (IUpgradeModule module in _upgradeModules) {
                await _moduleLifecycle.BeforeAsync(container, module);
                await _moduleLifecycle.ExecuteAsync(
                    container,
                    module,
                    () => module.UpgradeAsync()!);

                await _moduleLifecycle.AfterAsync(container, module);
            }
        }
    }
}
