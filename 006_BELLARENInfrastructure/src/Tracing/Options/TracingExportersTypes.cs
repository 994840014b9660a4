/*
 * Lists the trace exporters that tracing options can select: console or OTLP.
 */
namespace BELLAREN.Infrastructure.Tracing.Options;

public enum TracingExportersTypes
{
    Console,
    Otlp,
}
