/// <summary>
/// Runs the stages of the setup tier's runner.
/// </summary>
internal static class SingletonHolder139
{
    public static void Initialize(StartupModuleRunner runner)
    {
        runner.RunAllStages();
    }
}
