/*
 * Pairs a trace id and a span id with a flag saying whether the context is remote.
 */
namespace BELLAREN.Infrastructure.Tracing;

public interface ISpanContext
{
    ITraceId TraceId { get; }
    ISpanId SpanId { get; }
    bool IsRemote { get; }
}
