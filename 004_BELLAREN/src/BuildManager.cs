using BELLAREN.Infrastructure;

/// <summary>
/// Loads the startup modules and brings them through their stages once, before the host builder
/// is created.
/// </summary>
internal static class BuildManager
{
    private static readonly object syncRoot = new object();
    private static IStartupModules flushed;

    public static void EnsureFlushed(IStartupModules modules)
    {
        lock (syncRoot)
        {
            if (ReferenceEquals(flushed, modules))
            {
                return;
            }

            flushed = modules;
            modules.Setup();
            modules.Run();
        }
    }
}
