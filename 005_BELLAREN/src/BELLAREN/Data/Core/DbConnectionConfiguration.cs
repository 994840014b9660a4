/*
 * Carries a data source type and its configuration string, as built by GetConnectionConfiguration.
 */
namespace BELLAREN.Data.Core
{
    public class DbConnectionConfiguration
    {
        public string DataSourceType { get; set; }
        public string Configuration { get; set; }
    }
}
