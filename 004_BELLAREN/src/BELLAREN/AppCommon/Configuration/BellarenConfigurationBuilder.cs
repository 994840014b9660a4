/*
 * Reads the application settings and a separate mapping file into dictionaries whose keys are
 * lowercased for lookup. ConfigurationLoader does all the reading, while the static factories and
 * the singleton builder factory only forward to it. Each loader method builds a new configuration
 * root from the settings JSON, with BELLAREN_-prefixed environment variables layered on top, so
 * nothing is kept between calls. Setting and data source values go through
 * ConfigFileHelper.ResolveBellarenSettingValue before they are stored.
 */
using BELLAREN.AppCommon.Configuration;
using BELLAREN.Infrastructure.Configuration;
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;

class DefaultBellarenConfigurationBuilder : IBellarenConfigurationBuilder
{
    public IConfigurationRoot Build(string path)
    {
        return BellarenConfigurationBuilder.Build(path);
    }

    /// <summary>
    /// Each read calls Build again, and it reads only the JSON file, so the BELLAREN_ environment
    /// overrides that ConfigurationLoader adds do not appear here.
    /// </summary>
    public IConfiguration Configuration => BellarenConfigurationBuilder.Build(BellarenJson.AppSettingsFullName);
}

class ConfigurationLoader
{
    internal Dictionary<string, CloudSetting> LoadSettings()
    {
        var configBuilder = GetAppSettingsConfiguration();
        var result = new Dictionary<string, CloudSetting>();
        var customSettings = configBuilder.GetSection("cloudSettings")
                                 .GetChildren();

        if (customSettings != null && customSettings.Any())
            foreach (var customSetting in customSettings)
            {
                // The resolved value is written back into the section before CloudSetting wraps
                // it, so the setting carries the resolved text rather than the raw one.
                customSetting.Value = ConfigFileHelper.ResolveBellarenSettingValue(customSetting.Value);
                // Keys are lowercased, so callers must lowercase a key before looking it up, as
                // FindSetting does.
                result[customSetting.Key.ToLower()] = new CloudSetting(customSetting);
            }

        return result;
    }

    internal Dictionary<string, string> LoadContainerPodmiotMap()
    {
        var configBuilder = GetMappingConfiguration();
        var result = new Dictionary<string, string>();

        // The section is bound to a list, so a missing section gives null, which the check below
        // turns into an empty map.
        var mappings = configBuilder.GetSection("containersMapping")
                               .Get<List<ContainerPodmiotMappingConfiguration>>();

        if (mappings != null)
            foreach (var map in mappings)
            {
                // Entries whose PodmiotId is null, empty or whitespace are skipped without error.
                if (!string.IsNullOrEmpty(map.PodmiotId) && map.PodmiotId.Trim().Length > 0)
                {
                    if (map.Map?.Count > 0)
                    {
                        foreach (var definition in map.Map)
                        {
                            if (!string.IsNullOrEmpty(definition.ContainerKey) && definition.ContainerKey.Trim().Length > 0)
                            {
                                // The PodmiotId is passed as containerType, so it ends up after
                                // the dash in the key.
                                var key = BuildMapKey(map.PodmiotId, definition.ContainerKey);
                                if (!string.IsNullOrWhiteSpace(key))
                                {
                                    // If a later entry yields the same key, it overwrites the
                                    // earlier one, and a null definition Key is stored as it is.
                                    result[key] = definition.Key;
                                }
                            }

                        }
                    }
                }
            }

        return result;
    }

    /// <summary>
    /// Returns null when either part is blank, and callers treat null as "no key". This gives the
    /// same key format that ContextConfiguration lookups depend on.
    /// </summary>
    internal static string BuildMapKey(string containerType, string containerKey)
    {
        if (string.IsNullOrWhiteSpace(containerType) || string.IsNullOrWhiteSpace(containerKey))
        {
            return null;
        }
        else
        {
            // Example: BuildMapKey("P1", "Main") gives "main-p1", with the container key first and
            // the type second.
            return containerKey.ToLower() + "-" + containerType.ToLower();
        }
    }        

    /// <summary>
    /// The application settings; environment variables prefixed BELLAREN_ override them (e.g.
    /// BELLAREN_container__0__Key for the first data source's Key).
    /// </summary>
    private static IConfigurationRoot GetAppSettingsConfiguration()
    {
        // Sources added later win, so an environment variable overrides the same key from the JSON
        // file.
        var builder = new ConfigurationBuilder()
            .AddConfiguration(BellarenConfigurationBuilder.Build(BellarenJson.AppSettingsFullName))
            .AddEnvironmentVariables("BELLAREN_")
            .Build();

        return builder;
    }

    private static IConfigurationRoot GetMappingConfiguration()
    {
        var builder = BellarenConfigurationBuilder.Build(BellarenJson.MappingConfigurationFullName);

        return builder;
    }

    internal Tuple<ICloudDataSource, Dictionary<string, ICloudDataSource>> LoadDataSources()
    {
        var result = new Dictionary<string, ICloudDataSource>();
        ICloudDataSource defaultDataSource = null;

        // A missing "container" section binds to null, and the method then returns a null default
        // with an empty dictionary.
        var dataSettings = GetAppSettingsConfiguration()
                                .GetSection("container")
                                .Get<List<ContainerConfiguration>>();

        if (dataSettings != null)
            foreach (var dataSetting in dataSettings)
            {
                var dataSource = new CloudDataSource(ConfigFileHelper.ResolveBellarenSettingValue(dataSetting.DataSourceType),
                    ConfigFileHelper.ResolveBellarenSettingValue(dataSetting.DataSourceConfiguration));

                result[dataSetting.Key.ToLower()] = dataSource;
                // When several entries set IsDefault, the last one wins; when none does, the
                // default stays null.
                if (dataSetting.IsDefault)
                    defaultDataSource = dataSource;
            }

        return new Tuple<ICloudDataSource, Dictionary<string, ICloudDataSource>>(defaultDataSource, result);
    }

    internal static ICloudSetting FindSetting(string key)
    {
        var configBuilder = GetAppSettingsConfiguration();
        var customSetting = configBuilder.GetSection("cloudSettings")
                                        .GetChildren()
                                        .FirstOrDefault(x => x.Key.ToLower() == key?.ToLower());

        if (customSetting != null)
        {
            customSetting.Value = ConfigFileHelper.ResolveBellarenSettingValue(customSetting.Value);
            return new CloudSetting(customSetting);
        }

        return null;
    }
}

static class BellarenConfigurationFactory
{
    internal static Dictionary<string, CloudSetting> CreateConfigurationCache(ConfigurationLoader loader) => loader.LoadSettings();

    internal static ICloudSetting LoadSetting(string key) => ConfigurationLoader.FindSetting(key);
}

static class CloudDataSourceMapFactory
{
    internal static Dictionary<string, string> CreateDictionary(ConfigurationLoader loader) => loader.LoadContainerPodmiotMap();

    internal static string GetDataSourceMapKey(string moduleKey, string key) => ConfigurationLoader.BuildMapKey(moduleKey, key);
}

static class CloudDataSourceFactory
{
    internal static Tuple<ICloudDataSource, Dictionary<string, ICloudDataSource>> CreateDataSourcesFromFileConfiguration(ConfigurationLoader loader) => loader.LoadDataSources();
}

class BellarenConfigurationBuilderFactory
{
    /// <summary>
    /// One shared instance, created when the class is first used; it holds no state.
    /// </summary>
    internal static BellarenConfigurationBuilderFactory Instance { get; } = new BellarenConfigurationBuilderFactory();

    internal ICloudSetting GetAppSetting(string key) => ConfigurationLoader.FindSetting(key);
}

namespace BELLAREN.AppCommon.Configuration
{
    public class ModulesConfiguration
    {
        /// <summary>
        /// Both arrays stay null unless the configuration binds values into them.
        /// </summary>
        public string[] BellarenModules { get; set; } = null;
        public string[] ConfigurationFiles { get; set; } = null;
    }
}
