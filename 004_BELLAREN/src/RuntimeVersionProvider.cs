/*
 * Provides the system version string. It binds a configuration section and normalizes the value by
 * parsing it as a Version. It caches the result in a field, so later calls return the cached value
 * once it is non-empty.
 */
using Microsoft.Extensions.Configuration;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Configuration;
using System;
using System.Threading.Tasks;

/// <summary>
/// <see cref="IRuntimeVersion"/> implementation resolving the shipped system version from configuration.
/// </summary>
class RuntimeVersionProvider : IRuntimeVersion
{
    /// <summary>
    /// Cached result, null until the first call; once it is non-empty, every later call returns it
    /// without reading configuration again.
    /// </summary>
    string _version;

    /// <inheritdoc />
    public Task<string> GetSystemVersion()
    {
        if (!string.IsNullOrEmpty(_version))
        {
            return Task.FromResult(_version);
        }
        var section = BellarenConfigurationBuilder.Build(StringTable.GetString(29226))
            .GetSection(StringTable.GetString(29218));
        var config = section.Get<RuntimeVersionConfiguration>();
        try
        {
            var realValue = ConfigFileHelper.ResolveBellarenSettingValue(config?.SystemVersion) ?? StringTable.GetString(29254);
            // Parsing round-trips the text through Version, so "01.02.3" comes back as "1.2.3" and
            // malformed text throws into the fallback below.
            var version = new Version(realValue);
            _version = version.ToString();
        }
        catch
        {
            // Any exception while resolving or parsing the value is swallowed, and a fixed
            // string-table value becomes the cached version.
            _version = StringTable.GetString(29297);
        }
        return Task.FromResult(_version);
    }
}
