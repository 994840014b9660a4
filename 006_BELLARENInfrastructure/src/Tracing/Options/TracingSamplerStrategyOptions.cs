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
    TraceIdRatio = 3,

    /// <summary>
    /// Names used by the tracing module and the sampler configurer: NoneSampler (the default)
    /// disables tracing, Trace samples a fixed ratio of 0.1, Probability the configured ratio.
    /// </summary>
    NoneSampler = Default,
    Always = AlwaysOn,
    Never = AlwaysOff,
    Probability = TraceIdRatio,
    Trace = 4
}
