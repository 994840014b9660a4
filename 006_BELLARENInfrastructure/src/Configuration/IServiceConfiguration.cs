using System.Collections.Generic;
using System.Threading.Tasks;

namespace BELLAREN.Infrastructure.Configuration
{
    /// <summary>
    /// The service's configuration: data sources, their map, settings.
    /// </summary>
    public interface IServiceConfiguration
    {
        Task<ICloudDataSource> GetDataSource(string key = null);

        ICloudDataSource GetDataSourceSync(string key = null);

        Task<List<ICloudDataSource>> GetDataSources(string key = null);

        Task<string> GetDataSourceMap(string moduleKey, string key);

        string GetDataSourceMapSync(string moduleKey, string key);

        Task GetQueue(string key = null);

        Task<ICloudService> GetService(string key);

        Task<ICloudSetting> GetSetting(string key);

        ICloudSetting GetSettingSync(string key);

        Task GetStorage(string key = null);
    }

    /// <summary>
    /// The configuration as seen from the current context.
    /// </summary>
    public interface ICloudConfiguration
    {
        Task<ICloudDataSource> GetDataSource(string containerKey = null);

        ICloudDataSource GetDataSourceSync(string containerKey = null);

        Task GetQueue(string containerKey = null);

        Task<ICloudService> GetService(string key);

        Task<ICloudSetting> GetSetting(string key);

        Task GetStorage(string containerKey = null);
    }

    /// <summary>
    /// The configuration as seen from the current context.
    /// </summary>
    public interface IContextConfiguration : ICloudConfiguration
    {
    }
}
