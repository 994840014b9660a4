using BELLAREN.AppCommon.Startup;

/// <summary>
/// The application's startup modules (<see cref="StartupModules.Instance"/>).
/// </summary>
internal static class ApplicationStartupModules
{
    public static StartupModules GetInstance()
    {
        return StartupModules.Instance;
    }
}
