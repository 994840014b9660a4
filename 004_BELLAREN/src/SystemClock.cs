using System;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Logging;

/// <summary>Wall-clock implementation backed by <see cref="DateTime.Now"/> and <see cref="DateTime.UtcNow"/>.</summary>
class SystemClock : IClock
{
    /// <inheritdoc/>
    public DateTime Now => DateTime.Now;

    /// <inheritdoc/>
    public DateTime UtcNow => DateTime.UtcNow;

    /// <inheritdoc/>
    public string ConvertIanaToWindows(string iana) => null;

    /// <inheritdoc/>
    public DateTime FromTimeZone(string timeZoneId, DateTime time) => time;

    /// <inheritdoc/>
    public DateTime ToTimeZone(string timeZoneId, DateTime time) => time;
}
