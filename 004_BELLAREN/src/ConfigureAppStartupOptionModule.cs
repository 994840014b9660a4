using BELLAREN.Infrastructure;

/// <summary>
/// Startup module added by <see cref="ServiceStartupModule"/>. Nothing in the code says what it
/// adds beyond being a module, so it has no stages of its own.
/// </summary>
internal class ConfigureAppStartupOptionModule : StartupModuleBase
{
    public override string Name => "ConfigureAppStartupOptionModule";
}
