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
                customSetting.Value = ConfigFileHelper.ResolveBellarenSettingValue(customSetting.Value);
                result[customSetting.Key.ToLower()] = new CloudSetting(customSetting);
            }

        return result;
    }

    internal Dictionary<string, string> LoadContainerPodmiotMap()
    {
        var configBuilder = GetMappingConfiguration();
        var result = new Dictionary<string, string>();

        var mappings = configBuilder.GetSection("containersMapping")
                               .Get<List<ContainerPodmiotMappingConfiguration>>();

        if (mappings != null)
            foreach (var map in mappings)
            {
                if (!string.IsNullOrEmpty(map.ContainerType) && map.ContainerType.Trim().Length > 0)
                {
                    if (map.Mapping?.Count > 0)
                    {
                        foreach (var definition in map.Mapping)
                        {
                            if (!string.IsNullOrEmpty(definition.ContainerKey) && definition.ContainerKey.Trim().Length > 0)
                            {
                                var key = BuildMapKey(map.ContainerType, definition.ContainerKey);
                                if (!string.IsNullOrWhiteSpace(key))
                                {
                                    result[key] = definition.Key;
                                }
                            }

                        }
                    }
                }
            }

        return result;
    }

    internal static string BuildMapKey(string containerType, string containerKey)
    {
        if (string.IsNullOrWhiteSpace(containerType) || string.IsNullOrWhiteSpace(containerKey))
        {
            return null;
        }
        else
        {
            return containerKey.ToLower() + "-" + containerType.ToLower();
        }
    }        

    private static IConfigurationRoot GetAppSettingsConfiguration()
    {
        var builder = BellarenConfigurationBuilder.Build(BellarenJson.AppSettingsFullName);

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

        var dataSettings = GetAppSettingsConfiguration()
                                .GetSection("container")
                                .Get<List<ContainerConfiguration>>();

        if (dataSettings != null)
            foreach (var dataSetting in dataSettings)
            {
                var dataSource = new CloudDataSource(ConfigFileHelper.ResolveBellarenSettingValue(dataSetting.DataSource),
                    ConfigFileHelper.ResolveBellarenSettingValue(dataSetting.CommandTimeout));

                result[dataSetting.Key.ToLower()] = dataSource;
                if (dataSetting.Default)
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

namespace BELLAREN.AppCommon.Configuration
{
    public class ModulesConfiguration
    {
        public string[] Types { get; set; } = null;
        public string[] Include { get; set; } = null;
    }
}
