/*
 * Selects the OTLP transport: gRPC, or HTTP carrying protobuf payloads.
 */
namespace BELLAREN.Infrastructure.Tracing.Options;

public enum TracingOtlpExporterProtocols
{
    Grpc,
    HttpProtobuf,
}
