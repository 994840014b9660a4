using BELLAREN.Infrastructure;

/// <summary>
/// The container's <see cref="IServiceDiscovery"/>: the addresses registered in
/// <see cref="ServiceRegistry"/>, looked up through the shared <see cref="ServiceDiscovery"/>.
/// </summary>
internal class ServiceDiscoveryProvider : IServiceDiscovery
{
    private readonly ServiceDiscovery serviceDiscovery;

    public ServiceDiscoveryProvider(ServiceDiscovery serviceDiscovery)
    {
        this.serviceDiscovery = serviceDiscovery;
    }

    public ServiceDescriptor GetServiceDescriptor(string serviceName)
    {
        return this.serviceDiscovery.GetServiceDescriptor(serviceName);
    }
}
