/*
 * OTLP exporter settings; the protocol defaults to Grpc and the endpoint to null.
 */
namespace BELLAREN.Infrastructure.Tracing.Options
{
    public class TracingOtlpExporterOptions
    {
        public TracingOtlpExporterProtocols? Protocol { get; set; } = TracingOtlpExporterProtocols.Grpc;

        public string Endpoint { get; set; }
    }
}
