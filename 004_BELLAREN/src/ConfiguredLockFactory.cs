/*
 * Builds distributed locks and semaphores by asking ICloudDataSourceProvider for the data source
 * of a name and optional group. It then resolves an implementation from the container scope, keyed
 * by that source's type. If the instance implements IConfigurable, it receives the lock name and
 * the source's configuration string. GetLock and GetSemaphore follow the same three steps; only
 * the key check and the resolved interface differ. A source whose type is not the supported
 * provider name throws NotSupportedException before anything is resolved.
 */
using BELLAREN.Infrastructure.Configuration;
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.Locking;
using System;
using System.Threading.Tasks;

/// <summary>
/// 分布式锁与信号量工厂
/// </summary>
internal class ConfiguredLockFactory : IDistributedLockFactory
{
    private readonly ICloudDataSourceProvider _cloudDataSourceProvider;
    private readonly IContainerScope _containerScope;


    public ConfiguredLockFactory(ICloudDataSourceProvider cloudDataSourceProvider, IContainerScope containerScope)
    {
        _cloudDataSourceProvider = cloudDataSourceProvider;
        _containerScope = containerScope;
    }


    /// <summary>
    /// The data source is fetched first because both the container key and the configuration handed
    /// to the instance come from it; provider exceptions, such as an unknown group, reach the
    /// caller unchanged.
    /// </summary>
    public async Task<IDistributedLock> GetLock(string name, string group = null)
    {
        var dataSource = await _cloudDataSourceProvider.GetCloudDataSourceAsync(name, group);

        var resolveKey = GetResolveLockKey(dataSource);
        var distributedLock = _containerScope.Resolve<IDistributedLock>(resolveKey);
        SetConfiguration(distributedLock, name, dataSource);
        return distributedLock;
    }

    public async Task<IDistributedSemaphore> GetSemaphore(string name, string group = null)
    {
        var dataSource = await _cloudDataSourceProvider.GetCloudDataSourceAsync(name, group);

        var resolveKey = GetResolveSemaphoreKey(dataSource);
        var Semaphore = _containerScope.Resolve<IDistributedSemaphore>(resolveKey);
        SetConfiguration(Semaphore, name, dataSource);
        return Semaphore;
    }

    /// <summary>
    /// 获取解析分布式锁的键值： 分布式锁的类型
    /// </summary>
    private static string GetResolveLockKey(ICloudDataSource dataSource)
    {
        // Ordinal string comparison: a type of "REDIS" yields the key "REDIS", while "redis"
        // throws.
        if (dataSource.DataSourceType == ProviderNameConstants.LockProviderNames.ProviderName)
            return ProviderNameConstants.LockProviderNames.ProviderName;
        else
            throw new NotSupportedException($"不支持的云数据源类型：{dataSource.DataSourceType}");
    }

    /// <summary>
    /// 获取解析分布式信号量的键值： 分布式信号量的类型
    /// </summary>
    private static string GetResolveSemaphoreKey(ICloudDataSource dataSource)
    {
        if (dataSource.DataSourceType == ProviderNameConstants.SemaphoreProviderNames.ProviderName)
            return ProviderNameConstants.SemaphoreProviderNames.ProviderName;
        else
            throw new NotSupportedException($"不支持的云数据源类型：{dataSource.DataSourceType}");
    }

    private static void SetConfiguration(IDistributedLock distributedLock, string lockKey, ICloudDataSource dataSource)
    {
        // Instances that are not IConfigurable are returned unconfigured; DatabaseId and
        // MaxConnectionsCount are never set here, so they stay null.
        if (distributedLock is IConfigurable configurable)
            SetConfiguration(configurable, lockKey, dataSource);
    }

    private static void SetConfiguration(IDistributedSemaphore distributedSemaphore, string lockKey, ICloudDataSource dataSource)
    {
        if (distributedSemaphore is IConfigurable configurable)
            SetConfiguration(configurable, lockKey, dataSource);
    }

    private static void SetConfiguration(IConfigurable configurable, string lockKey, ICloudDataSource dataSource)
    {
        configurable.SetConfiguration(new LockSettings
        {
            LockName = lockKey,
            Configuration = dataSource.Configuration
        });
    }
}
