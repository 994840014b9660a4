/*
 * Wraps an ActivitySpanId; Id gives its lowercase hex text, which is 16 characters for a valid id.
 */
using BELLAREN.Infrastructure.Tracing;
using System.Diagnostics;

internal class SpanId : ISpanId
{
	private readonly ActivitySpanId _spanId;
	internal ActivitySpanId NativeSpanId => _spanId;

	public string Id => NativeSpanId.ToString();

	public SpanId(ActivitySpanId spanId) => _spanId = spanId;
}
