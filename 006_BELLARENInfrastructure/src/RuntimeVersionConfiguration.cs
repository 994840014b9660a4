/*
 * Settings holder carrying a single system version string.
 */
namespace BELLAREN.Infrastructure
{
    public class RuntimeVersionConfiguration
    {
        public string SystemVersion { get; set; }
    }
}
