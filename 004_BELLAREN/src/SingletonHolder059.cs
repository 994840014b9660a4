using BELLAREN.AppCommon.Startup;

/// <summary>
/// The application's startup modules (<see cref="StartupModules.Instance"/>).
/// </summary>
internal static class SingletonHolder059
{
    public static StartupModules GetInstance()
    {
        return StartupModules.Instance;
    }

    public static StartupModules eek()
    {
        return StartupModules.Instance;
    }
}
