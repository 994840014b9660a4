/*
 * Runs the migration interceptors around one module upgrade. The interceptors arrive from the map
 * already de-duplicated and sorted. BeforeAsync and AfterAsync call the pre and post hooks one at
 * a time in that order, and ExecuteAsync runs the upgrade action through a runner built from the
 * same list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.Migrations;
using BELLAREN.Infrastructure.Migrations.Interceptors;

/// <summary>
/// 在组件升级的各个步骤中执行已排序的拦截器。
/// </summary>
class InterceptedUpgradeModule : IUpgradeModuleLifecycle
{
    private readonly IReadOnlyList<IMigrationModuleInterceptor> _interceptors;
    private readonly IUpgradeModuleRunner _executor;

    /// <summary>
    /// 构造函数。
    /// </summary>
    public InterceptedUpgradeModule(IMigrationModuleInterceptorsMap setMigrationInterceptors, ICollectionBuilder<IMigrationModuleInterceptor, IUpgradeModuleRunner> factory)
    {
        _interceptors = setMigrationInterceptors.GetOrdered();
        // The runner receives the same sorted list, so its wrapping order matches the hooks.
        _executor = factory.Build(_interceptors);
    }

    /// <summary>
    /// 定义组件升级或降级执行步骤。
    /// </summary>
    public Task ExecuteAsync(IContainerScope moduleContainer, IUpgradeModuleDescriptor upgradeModuleDescriptor, Func<Task> actionExecutor)
    {
        // With no runner, the action runs directly with no wrapping.
        if (_executor != null)
        {
            return _executor.UpgradeAsync(moduleContainer, upgradeModuleDescriptor, actionExecutor);
        }

        return actionExecutor();
    }

    /// <summary>
    /// 定义模块升级前执行步骤。
    /// </summary>
    public async Task BeforeAsync(IContainerScope moduleContainer, IUpgradeModuleDescriptor upgradeModuleDescriptor)
    {
        // Each hook is awaited before the next starts. An exception stops the remaining hooks and
        // reaches the caller.
        foreach (var setMigrationArgument in _interceptors)
        {
            await setMigrationArgument.PreUpgrade(moduleContainer, upgradeModuleDescriptor);
        }
    }

    /// <summary>
    /// 定义模块升级后执行步骤。
    /// </summary>
    public async Task AfterAsync(IContainerScope moduleContainer, IUpgradeModuleDescriptor upgradeModuleDescriptor)
    {
        // Post hooks run in the same descending Order as the pre hooks, not in reverse.
        foreach (var setMigrationArgument in _interceptors)
        {
            await setMigrationArgument.PostUpgrade(moduleContainer, upgradeModuleDescriptor);
        }
    }
}
