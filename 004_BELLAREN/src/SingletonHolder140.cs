/// <summary>
/// Loads the modules of a runner (the built-in ones and those named in configuration).
/// </summary>
internal static class SingletonHolder140
{
    public static void Initialize(StartupModuleRunner runner)
    {
        runner.Initialize();
    }
}
