/*
 * Resolves the service name lazily on read: a non-blank configured name wins over the default one,
 * both held in static fields, and the first non-blank result is cached per instance.
 */
using BELLAREN.AppCommon.Configuration;
using BELLAREN.Infrastructure.Commands;

internal class ServiceNameResolver : IServiceNameResolver
{
    private readonly IFileConfiguration config;
    internal static string configuredServiceName;
    internal static string defaultServiceName;
    private string forceServiceName;

    public string ServiceName
    {
        get
        {
            // Until a static field is non-blank, the getter returns null and retries on the next
            // read; once cached, later changes to the statics are ignored.
            if (string.IsNullOrWhiteSpace(this.forceServiceName))
            {
                if (!string.IsNullOrWhiteSpace(ServiceNameResolver.configuredServiceName))
                    this.forceServiceName = ServiceNameResolver.configuredServiceName;
                else if (!string.IsNullOrWhiteSpace(ServiceNameResolver.defaultServiceName))
                    this.forceServiceName = ServiceNameResolver.defaultServiceName;
            }
            return this.forceServiceName;
        }
    }
}
