namespace BELLAREN.AppCommon.Resources
{
    /// <summary>
    /// Names and log texts of the IoC and message pipe modules.
    /// </summary>
    internal static class Settings
    {
        public const string GraceIocModule = "GraceIocModule";
        public const string startLog = "GraceIoC.ConfigureContainer";

        public const string MessagePipeHost = "MessagePipeHost";
        public const string nameof_MessagePipeHost = "MessagePipeHost";
        public const string MessagePipeHostAppsettingsStooped = "appsettings";
        public const string MessagePipeHostPipeSettings = "pipeSettings";
        public const string startAsync_MessagePipeHost = "MessagePipeHost.StartAsync";
        public const string processstart_MessagePipeHost_RunAsync = "MessagePipeHost.RunAsync start";
        public const string processend_MessagePipeHost_RunAsync = "MessagePipeHost.RunAsync end";
        public const string pipeCountByThreads = "Pipes to start: {0}";
        public const string pipeStartloop_MessagePipeHost_RunAsync = "Starting pipe {0}";
        public const string pipeEndloop_MessagePipeHost_RunAsync = "Pipe {0} started";
        public const string wasReadPipeCount = "Pipe settings read: {0}";
        public const string pipeSettingsNotFound = "No pipeSettings section found";
        public const string tryResolvePipeType = "Resolving pipe factory {0} for pipe {1}, replica {2}";
        public const string pipeTypeWasResolved = "Pipe factory {0} resolved for pipe {1}, replica {2}";
        public const string pipeInstanceWasCreated = "Pipe created by {0} for pipe {1}, replica {2}";
        public const string pipeInstanceWasInitialized = "Pipe initialized by {0} for pipe {1}, replica {2}";
        public const string resolvePipeTypeError = "{0} is not a pipe factory (pipe {1}, replica {2})";
    }
}
