namespace BELLAREN.Infrastructure
{
    /// <summary>
    /// The services (roles) loaded from configuration.
    /// </summary>
    public interface IRuntimeServicesApp
    {
        bool IsServiceLoaded(string serviceName);

        string GetHttpCommandPrefixServiceLoaded(string serviceName);

        /// <summary>
        /// Turns the route path of a service ("/ServiceName/") into the route prefix configured for
        /// it ("/prefix/"), or "/" when it has none.
        /// </summary>
        string ResolveRoutePath(string routePath);
    }
}
