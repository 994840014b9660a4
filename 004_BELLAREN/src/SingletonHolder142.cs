/// <summary>
/// Disposes the modules of a runner.
/// </summary>
internal static class SingletonHolder142
{
    public static void Uninitialize(StartupModuleRunner runner)
    {
        runner.Dispose();
    }
}
