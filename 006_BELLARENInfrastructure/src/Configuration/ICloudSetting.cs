namespace BELLAREN.Infrastructure.Configuration
{
    /// <summary>
    /// One configuration setting.
    /// </summary>
    public interface ICloudSetting
    {
        string Key { get; }

        string GetValue();

        int? GetIntValue();

        long? GetInt64Value();
    }
}
