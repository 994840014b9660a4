/*
 * Wraps a trace identifier as a string; ISpanContext exposes it as TraceId.
 */
namespace BELLAREN.Infrastructure.Tracing;

public interface ITraceId
{
    string Id { get; }
}
