/*
 * Serves data sources, data-source maps and settings from dictionaries built once in the
 * constructor from a single ConfigurationLoader. Every lookup lowercases the incoming key, so only
 * entries stored under lowercase keys can be found. The async methods do no awaiting of real work:
 * each wraps its synchronous twin. GetDataSources combines the direct lookup with map entries
 * whose keys start with the requested key followed by a dot.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BELLAREN.AppCommon.Configuration;
using BELLAREN.Infrastructure.Configuration;

internal class CloudConfiguration : IFileConfiguration, IServiceConfiguration
{
    private readonly IDictionary<string, ICloudDataSource> dataSources;
    private readonly IDictionary<string, string> dataSourceMap;
    private readonly ICloudDataSource defaultCloudDataSource;
    private readonly IDictionary<string, CloudSetting> settings;

    public CloudConfiguration(ConfigurationLoader configurationLoader)
    {
        this.settings = BellarenConfigurationFactory.CreateConfigurationCache(configurationLoader);
        this.dataSourceMap = CloudDataSourceMapFactory.CreateDictionary(configurationLoader);
        // Item1 is the fallback source returned whenever a key is blank or unknown, and Item2
        // holds the keyed sources.
        var result = CloudDataSourceFactory.CreateDataSourcesFromFileConfiguration(configurationLoader);
        this.dataSources = result.Item2;
        this.defaultCloudDataSource = result.Item1;
    }

    /// <summary>
    /// Runs synchronously and returns an already completed task holding the lookup result.
    /// </summary>
    public async Task<ICloudDataSource> GetDataSource(string key = null)
    {
        return this.GetDataSourceSync(key);
    }

    public ICloudDataSource GetDataSourceSync(string key = null)
    {
        // For key "Orders" this looks up "orders"; a null, blank or missing key returns
        // defaultCloudDataSource instead.
        return !string.IsNullOrWhiteSpace(key) && this.dataSources.ContainsKey(key.ToLower()) ? this.dataSources[key.ToLower()] : this.defaultCloudDataSource;
    }

    public async Task<List<ICloudDataSource>> GetDataSources(string key = null)
    {
        var defaultSource = await this.GetDataSource(key);
        // With no key, the list holds only the default source.
        if (string.IsNullOrWhiteSpace(key))
        {
            return new List<ICloudDataSource>() { defaultSource };
        }

        // Example: key "Sales" stores the "sales" lookup first, then map entry "sales.reports" →
        // "archive" adds the source for "archive" under "sales.reports"; a target with no source
        // resolves to the default.
        var result = new Dictionary<string, ICloudDataSource>();
        result[key.ToLower()] = defaultSource;
        foreach (var dataSourcesMap in this.dataSourceMap)
        {
            if (!dataSourcesMap.Key.StartsWith($"{key.ToLower()}."))
            {
                continue;
            }

            // This compares the map's target value against keys already in result, meaning the
            // lowercase requested key or map keys added earlier.
            if (result.ContainsKey(dataSourcesMap.Value))
            {
                continue;
            }

            var source = await this.GetDataSource(dataSourcesMap.Value);
            result[dataSourcesMap.Key] = source;
        }

        return result.Values.ToList();
    }

    public async Task<string> GetDataSourceMap(string moduleKey, string key)
    {
        return this.GetDataSourceMapSync(moduleKey, key);
    }

    public string GetDataSourceMapSync(string moduleKey, string key)
    {
        // Either argument null or blank yields null.
        if (string.IsNullOrWhiteSpace(moduleKey) || string.IsNullOrWhiteSpace(key))
        {
            return null;
        }

        // The factory decides the combined key format; a blank combined key is treated as no
        // match.
        var tmpKey = CloudDataSourceMapFactory.GetDataSourceMapKey(moduleKey, key);

        if (!string.IsNullOrWhiteSpace(tmpKey) && this.dataSourceMap.TryGetValue(tmpKey, out string resultValue))
        {
            return resultValue;
        }

        return null;
    }

    public Task GetQueue(string key = null)
    {
        throw new System.NotImplementedException();
    }

    public Task<ICloudService> GetService(string key)
    {
        throw new System.NotImplementedException();
    }

    public async Task<ICloudSetting> GetSetting(string key)
    {
        return this.GetSettingSync(key);
    }

    public ICloudSetting GetSettingSync(string key)
    {
        // Returns null when settings is null or the lowercase key is absent; key itself must not
        // be null, since ToLower is called on it.
        return this.settings?.ContainsKey(key.ToLower()) == true ? this.settings[key.ToLower()] : default;
    }

    /// <summary>
    /// Static and independent of any instance, so it bypasses the cached settings and asks the
    /// factory directly.
    /// </summary>
    public static ICloudSetting LoadSetting(string key)
    {
        return BellarenConfigurationFactory.LoadSetting(key);
    }

    public Task GetStorage(string key = null)
    {
        throw new System.NotImplementedException();
    }
}
