using System.Diagnostics;
using BELLAREN.AppCommon.Hosts;

/// <summary>
/// The start-up timer of the host (null before a host was created).
/// </summary>
internal static class StartupStopwatch
{
    public static Stopwatch GetStopwatch()
    {
        return BellarenHost.StartupTimer;
    }
}
