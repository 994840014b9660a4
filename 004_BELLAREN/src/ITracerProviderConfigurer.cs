using System.Threading.Tasks;
using BELLAREN.Infrastructure.Tracing.Options;
using OpenTelemetry.Trace;

internal interface ITracerProviderConfigurer
{
    System.Threading.Tasks.Task<TracerProviderBuilder> ConfigureAsync(TracingOptions options, TracerProviderBuilder builder);
}
