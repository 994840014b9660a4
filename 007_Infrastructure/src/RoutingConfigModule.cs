using BELLAREN.Infrastructure;

/// <summary>
/// Startup module added by <see cref="BELLAREN.Infrastructure.AspNetCore.AspNetRoutingStartupModule"/>.
/// Nothing in the code says what it adds beyond being a module, so it has no stages of its own.
/// </summary>
internal class RoutingConfigModule : StartupModuleBase
{
    public override string Name => "RoutingConfigModule";
}
