using BELLAREN.AppCommon.Hosts;

/// <summary>
/// Start-up metrics (milliseconds by step name), kept in <see cref="BellarenHost"/>.
/// </summary>
internal static class StartupMetrics
{
    public static void AddCounter(string name, long elapsedMilliseconds)
    {
        BellarenHost.AccumulateMetric(name, elapsedMilliseconds);
    }

    public static void Info(string name, long elapsedMilliseconds)
    {
        BellarenHost.AccumulateMetric(name, elapsedMilliseconds);
    }
}
