/*
 * Holds one lock group's data source key, bound from configuration.
 */
namespace BELLAREN.Infrastructure.Locking
{
    public class DistributedLockGroupConfig
    {
        public string DataSourceKey { get; set; }
    }
}
