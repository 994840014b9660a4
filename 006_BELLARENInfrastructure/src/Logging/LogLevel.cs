namespace BELLAREN.Infrastructure.Logging
{
    /// <summary>
    /// Its members match the Microsoft.Extensions.Logging levels, except that Fatal takes the place
    /// of Critical.
    /// </summary>
    public enum LogLevel
    {
        //
        // Podsumowanie:
        //     Logs that contain the most detailed messages. These messages may contain sensitive
        //     application data. These messages are disabled by default and should never be
        //     enabled in a production environment.
        Trace = 0,
        //
        // Podsumowanie:
        //     Logs that are used for interactive investigation during development. These logs
        //     should primarily contain information useful for debugging and have no long-term
        //     value.
        Debug = 1,
        //
        // Podsumowanie:
        //     Logs that track the general flow of the application. These logs should have
        //     long-term value.
        Information = 2,
        //
        // Podsumowanie:
        //     Logs that highlight an abnormal or unexpected event in the application flow,
        //     but do not otherwise cause the application execution to stop.
        Warning = 3,
        //
        // Podsumowanie:
        //     Logs that highlight when the current flow of execution is stopped due to a failure.
        //     These should indicate a failure in the current activity, not an application-wide
        //     failure.
        Error = 4,
        //
        // Podsumowanie:
        //     Logs that describe an unrecoverable application or system crash, or a catastrophic
        //     failure that requires immediate attention.
        Fatal = 5
    }
}
