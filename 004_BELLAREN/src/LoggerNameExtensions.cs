/// <summary>
/// Returns a Serilog logger carrying the given name as a context property keyed by a StringTable
/// entry.
/// </summary>
static class LoggerNameExtensions
{
    /// <summary>
    /// 为日志附加日志名称。
    /// </summary>
    public static Serilog.ILogger WithLoggerName(this Serilog.ILogger logger, string name)
    {
        return logger.ForContext(StringTable.GetString(28420), name);
    }
}
