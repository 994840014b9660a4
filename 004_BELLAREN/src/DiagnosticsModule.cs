using System;
using System.Runtime.InteropServices;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Logging;

/// <summary>
/// Writes the runtime environment of the service to the log when the service starts.
/// </summary>
public class DiagnosticsModule : StartupModuleBase
{
    private static readonly ILogger logger = LogManager.Get("Diagnostics");

    public override string Name => "DiagnosticsModule";

    public override void Start(IStartupContext context)
    {
        logger.Info("Process {0} on {1}, {2}, {3}", Environment.ProcessId, Environment.MachineName,
            RuntimeInformation.FrameworkDescription, RuntimeInformation.OSDescription);
    }
}
