/// <summary>
/// The steps of a module runner: loading its modules (the built-in ones and those named in
/// configuration), bringing them through the Register, Setup and Initialize stages, and disposing
/// them.
/// </summary>
internal static class StartupModuleRunnerStages
{
    public static void Initialize(StartupModuleRunner runner)
    {
        runner.Initialize();
    }

    public static void RunAllStages(StartupModuleRunner runner)
    {
        runner.RunAllStages();
    }

    public static void Uninitialize(StartupModuleRunner runner)
    {
        runner.Dispose();
    }
}
