/*
 * Loads the lock group map once at construction, from the "C" section of the "DistributedLock"
 * configuration, and serves it two ways. ValidateOnStart checks every group at startup.
 * GetCloudDataSourceAsync turns a group name into its data source through IServiceConfiguration.
 * Both paths throw InvalidConfigurationException for a blank data source key or for a data source
 * lookup that returns null.
 */
using BELLAREN.Infrastructure.Configuration;
using BELLAREN.Infrastructure.Locking;
using Microsoft.Extensions.Configuration;
using System.Collections.Generic;
using System.Threading.Tasks;

internal class LockGroupValidator : ICloudDataSourceProvider, IConfigurationStartupValidation
{
    private readonly IServiceConfiguration _serviceConfiguration;
    private readonly Dictionary<string, DistributedLockGroupConfig> _distributedLockGroups;


    public LockGroupValidator(IServiceConfiguration serviceConfiguration, IBellarenConfigurationBuilder configurationBuilder)
    {
        _serviceConfiguration = serviceConfiguration;

        var clientConfigRoot = configurationBuilder.Build("DistributedLock");
        // A missing section binds to null, so an empty map is used; startup validation then
        // passes, and every lookup fails as a missing group.
        _distributedLockGroups = clientConfigRoot.GetSection("C").Get< Dictionary<string, DistributedLockGroupConfig>>()
                                 ?? new Dictionary<string, DistributedLockGroupConfig>();
    }


    public async Task ValidateOnStart()
    {
        foreach (var kv in _distributedLockGroups)
        {
            if (string.IsNullOrWhiteSpace(kv.Value.DataSourceKey))
                throw new InvalidConfigurationException($"分布式锁组“{kv.Key}”配置无效：数据源配置 Key 为空");

            var dataSource = await _serviceConfiguration.GetDataSource(kv.Value.DataSourceKey);
            if (dataSource == null)
                throw new InvalidConfigurationException($"分布式锁组“{kv.Key}”配置无效：无法获取数据源");
        }
    }

    /// <summary>
    /// 获取分布式锁或信号量（自动解析为所拥有的 服务器）的配置数据源
    /// </summary>
    /// <param name="name">分布式锁或信号量的名称</param>
    /// <param name="group">分布式锁或信号量所属组，为空时，查找名为“C”组</param>
    public async Task<ICloudDataSource> GetCloudDataSourceAsync(string name, string group = null)
    {
        // The lock name plays no part in the lookup; only the group picks the data source, and a
        // null group looks up the group named "C".
        _distributedLockGroups.TryGetValue(GetGroupName(group), out var distributedLockGroupConfig);
        if (distributedLockGroupConfig == null)
            throw new InvalidConfigurationException($"分布式锁组“{group}”不存在");

        if (string.IsNullOrWhiteSpace(distributedLockGroupConfig.DataSourceKey))
            throw new InvalidConfigurationException($"分布式锁组“{group}”配置无效：数据源配置 Key 为空");

        var dataSource = await _serviceConfiguration.GetDataSource(distributedLockGroupConfig.DataSourceKey);
        if (dataSource == null)
            throw new InvalidConfigurationException($"根据数据源配置 Key “{distributedLockGroupConfig.DataSourceKey}”获取的数据源无效");

        return dataSource;
    }

    private static string GetGroupName(string group)
    {
        return group ?? "C";
    }

}
