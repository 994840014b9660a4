/// <summary>
/// Startup module added by <see cref="ServiceStartupModule"/>: the address registration of
/// <see cref="StartupModule"/> (webservices / HttpServices into <see cref="ServiceRegistry"/>),
/// under the name its caller uses.
/// </summary>
internal class ServiceDiscoveryModule : StartupModule
{
}
