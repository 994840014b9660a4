/*
 * Provides a shared instance that creates empty SpanAttributes, the only attribute type the tracer
 * accepts.
 */
using BELLAREN.Infrastructure.Tracing;

internal class SpanAttributesFactory : ISpanAttributesFactory
{
	public static SpanAttributesFactory Instance { get; } = new SpanAttributesFactory();

	public ISpanAttributes GetEmpty() 
		=> new SpanAttributes();
}
