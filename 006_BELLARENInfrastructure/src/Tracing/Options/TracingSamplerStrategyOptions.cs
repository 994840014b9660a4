namespace BELLAREN.Infrastructure.Tracing.Options;

public enum TracingSamplerStrategyOptions
{
    /// <summary>
    /// The values are explicit, so reordering the members does not change stored or configured
    /// numbers.
    /// </summary>
    Default = 0,
    AlwaysOn = 1,
    AlwaysOff = 2,
    TraceIdRatio = 3
}
