/*
 * Converts span kinds to ActivityKind and back. The five kinds map one to one by name, and any
 * value outside them falls back to Internal in either direction.
 */
using BELLAREN.Infrastructure.Tracing;
using System.Diagnostics;

internal class SpanKindMapper
{
	public static ActivityKind ToActivityKind(SpanKind spanKind)
	{
		return spanKind switch
		{
			SpanKind.Server => ActivityKind.Server,
			SpanKind.Consumer => ActivityKind.Consumer,
			SpanKind.Internal => ActivityKind.Internal,
			SpanKind.Producer => ActivityKind.Producer,
			SpanKind.Client => ActivityKind.Client,
			_ => ActivityKind.Internal,
		};
	}

	public static SpanKind ToSpanKind(ActivityKind activityKind)
	{
		return activityKind switch
		{
			ActivityKind.Server => SpanKind.Server,
			ActivityKind.Consumer => SpanKind.Consumer,
			ActivityKind.Internal => SpanKind.Internal,
			ActivityKind.Producer => SpanKind.Producer,
			ActivityKind.Client => SpanKind.Client,
			_ => SpanKind.Internal,
		};
	}
}
