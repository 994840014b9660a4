/*
 * Hands out an empty ISpanAttributes that callers fill and pass to spans or events.
 */
namespace BELLAREN.Infrastructure.Tracing;

public interface ISpanAttributesFactory
{
    ISpanAttributes GetEmpty();
}
