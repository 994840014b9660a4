/*
 * Wraps a span identifier as a string.
 */
namespace BELLAREN.Infrastructure.Tracing;

public interface ISpanId
{
    string Id { get; }
}
