/// <summary>
/// Brings the modules of a runner through the Register, Setup and Initialize stages.
/// </summary>
internal static class SingletonHolder141
{
    public static void SetupComplete(StartupModuleRunner runner)
    {
        runner.RunAllStages();
    }
}
