/*
 * Wraps one configuration section and reads its raw string value, either as text or parsed into a
 * long or int. Blank or unparsable text yields null rather than an exception.
 */
using BELLAREN.Infrastructure.Configuration;
using Microsoft.Extensions.Configuration;

internal class CloudSetting : ICloudSetting
{
    private readonly IConfigurationSection section;

    public CloudSetting(IConfigurationSection section)
    {
        this.section = section;
    }

    public long? GetInt64Value()
    {
        return string.IsNullOrWhiteSpace(this.section.Value) || !long.TryParse(this.section.Value, out long value) ? default(long?) : value;
    }

    public int? GetIntValue()
    {
        // "99999999999" fits a long but overflows int, so this returns null while GetInt64Value
        // returns the number.
        return string.IsNullOrWhiteSpace(this.section.Value) || !int.TryParse(this.section.Value, out int value) ? default(int?) : value;
    }

    public string GetValue()
    {
        return this.section.Value;
    }

    public string Key => this.section.Key;
}
