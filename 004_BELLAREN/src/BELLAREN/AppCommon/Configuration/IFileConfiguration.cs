using System.Threading.Tasks;
using BELLAREN.Infrastructure.Configuration;

namespace BELLAREN.AppCommon.Configuration
{
    /// <summary>
    /// Settings read from the configuration files.
    /// </summary>
    public interface IFileConfiguration
    {
        Task<ICloudSetting> GetSetting(string key);

        ICloudSetting GetSettingSync(string key);
    }
}
