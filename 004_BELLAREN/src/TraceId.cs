/*
 * Wraps an ActivityTraceId; Id gives its lowercase hex text, which is 32 characters for a valid
 * id.
 */
using BELLAREN.Infrastructure.Tracing;
using System.Diagnostics;

internal class TraceId : ITraceId
{
	private readonly ActivityTraceId _traceId;
	internal ActivityTraceId NativeTraceId => _traceId;

	public string Id => NativeTraceId.ToString();

	public TraceId(ActivityTraceId traceId) => _traceId = traceId;
}
