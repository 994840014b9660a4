/*
 * Resolves a service name to a ServiceDescriptor holding its address, using the shared registry
 * filled at startup; a name with no registered address throws.
 */
using System;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Logging;

internal class ServiceDiscovery : IServiceDiscovery
{
    static ILogger _logger = LogManager.Get("BELLAREN.Infrastructure");
    readonly ServiceRegistry serviceRoot;
    public ServiceDiscovery(ServiceRegistry serviceRoot)
    {
        this.serviceRoot = serviceRoot;
    }
    public ServiceDescriptor GetServiceDescriptor(string key)
    {
        ServiceDescriptor result;
        // The lookup ignores case, because the registry dictionary is built with
        // OrdinalIgnoreCase.
        if (serviceRoot.ServiceAddress.TryGetValue(key, out string address))
        {
            result = new ServiceDescriptor(key, address);
        }
        else
        {
            throw new Exception($"远程服务服务器{key}尚未注册，请先在 appsettings/appSettings.ini [webservices] 中($App:url,ss:url,HttpServices:url) 注册服务器（格式：serviceName={{服务网址}}）");
        }
        return result;


    }
}
