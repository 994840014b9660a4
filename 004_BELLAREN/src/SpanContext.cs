/*
 * Wraps an ActivityContext that the tracer, span and propagator read through NativeContext; the id
 * properties build new wrappers on each read.
 */
using BELLAREN.Infrastructure.Tracing;
using System.Diagnostics;

internal class SpanContext : ISpanContext
{
	private readonly ActivityContext _context;
	internal ActivityContext NativeContext => _context;

	public ITraceId TraceId => new TraceId(NativeContext.TraceId);
	public ISpanId SpanId => new SpanId(NativeContext.SpanId);
	public bool IsRemote => NativeContext.IsRemote;

	public SpanContext(ActivityContext context) => _context = context;
}
