/*
 * Pairs a span context with attributes; ITracer accepts these as links when it creates spans.
 */
namespace BELLAREN.Infrastructure.Tracing;

public interface ISpanLink
{
    public ISpanContext Context { get; }
    public ISpanAttributes Attributes { get; }
}
