namespace BELLAREN.Infrastructure.Runtimes.StartupConfiguration
{
    /// <summary>
    /// Start-up metrics of the application (printed when the service has started).
    /// </summary>
    internal static class BellarenCoreApp
    {
        internal static class Performance
        {
            public static void TotalTime(string name, long elapsedMilliseconds)
            {
                StartupMetrics.AddCounter(name, elapsedMilliseconds);
            }
        }
    }
}
