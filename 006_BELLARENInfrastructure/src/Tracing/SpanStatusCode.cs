/*
 * Span outcome codes; Unset is 0, so default(SpanStatusCode) is Unset.
 */
namespace BELLAREN.Infrastructure.Tracing;

public enum SpanStatusCode
{
    Unset,
    Ok,
    Error
}
