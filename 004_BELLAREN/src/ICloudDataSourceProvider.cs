using System.Threading.Tasks;
using BELLAREN.Infrastructure.Configuration;

internal interface ICloudDataSourceProvider : IConfigurationStartupValidation
{
    Task<ICloudDataSource> GetCloudDataSourceAsync(string appName, string areaKey = null);
}
