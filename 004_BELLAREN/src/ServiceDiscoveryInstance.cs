/// <summary>
/// The one <see cref="ServiceDiscovery"/> over <see cref="ServiceRegistry.Instance"/>.
/// </summary>
internal static class ServiceDiscoveryInstance
{
    private static readonly object syncRoot = new object();
    private static ServiceDiscovery instance;

    public static ServiceDiscovery GetInstance()
    {
        lock (syncRoot)
        {
            return instance ??= new ServiceDiscovery(ServiceRegistry.Instance);
        }
    }
}
