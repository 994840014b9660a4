/*
 * Root tracing configuration whose four sections are created up front, so Resource, Sources,
 * Sampler and Exporters are null only if a caller assigns null.
 */
namespace BELLAREN.Infrastructure.Tracing.Options
{
    public class TracingOptions
    {
        public TracingResourceOptions Resource { get; set; } = new TracingResourceOptions();

        public TracingSourcesOptions Sources { get; set; } = new TracingSourcesOptions();

        public TracingSamplerOptions Sampler { get; set; } = new TracingSamplerOptions();

        public TracingExportersOptions Exporters { get; set; } = new TracingExportersOptions();
    }
}
