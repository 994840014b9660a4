using BELLAREN.AppCommon.Startup;
using BELLAREN.Infrastructure;

/// <summary>
/// The setup tier of startup modules (<see cref="SetupModules.Instance"/>).
/// </summary>
internal static class SetupModulesInstance
{
    public static IStartupModules GetInstance()
    {
        return SetupModules.Instance;
    }
}
