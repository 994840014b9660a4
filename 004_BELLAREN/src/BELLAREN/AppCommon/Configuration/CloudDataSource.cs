/*
 * Immutable pair of a data-source type name and its configuration string, exposed through
 * ICloudDataSource. Both values are fixed in the constructor, which takes the type first, then the
 * configuration, and neither is checked.
 */
using BELLAREN.Infrastructure.Configuration;

namespace BELLAREN.AppCommon.Configuration
{
    public class CloudDataSource : ICloudDataSource
    {
        private readonly string configuration;
        private readonly string dataSourceType;

        public CloudDataSource(string _dataSourceType, string _configuration)
        {
            this.dataSourceType = _dataSourceType;
            this.configuration = _configuration;
        }

        public string Configuration => this.configuration;

        public string DataSourceType => this.dataSourceType;
    }
}
