/*
 * Sampler strategy plus an optional probability, which is null when unset.
 */
namespace BELLAREN.Infrastructure.Tracing.Options
{
    public class TracingSamplerOptions
    {
        public TracingSamplerStrategyOptions Strategy { get; set; }

        public double? Probability { get; set; }
    }
}
