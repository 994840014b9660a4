using BELLAREN.Infrastructure;

/// <summary>
/// Loads and runs the setup tier once, before the first stages of any runner. Every runner calls
/// it, the setup tier's own included, so later calls return at once.
/// </summary>
internal static class SetupTier
{
    private static readonly object syncRoot = new object();
    private static bool complete;

    public static void SetupComplete(IStartupModules setupModules)
    {
        lock (syncRoot)
        {
            if (complete)
            {
                return;
            }

            complete = true;
        }

        setupModules.Setup();
        setupModules.Run();
    }
}
