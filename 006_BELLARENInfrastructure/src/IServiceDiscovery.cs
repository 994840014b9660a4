/*
 * Looks up a service descriptor by service name.
 */
namespace BELLAREN.Infrastructure
{
    public interface IServiceDiscovery
    {
        ServiceDescriptor GetServiceDescriptor(string serviceName);
    }
}
