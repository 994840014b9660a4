/*
 * Plain data holder linking a container key to a target Key.
 */
namespace BELLAREN.AppCommon.Configuration
{
    public class ContainerPodmiotMapConfiguration
    {
        public string Key { get; set; }
        public string ContainerKey { get; set; }
    }
}
