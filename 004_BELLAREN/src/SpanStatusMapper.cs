/*
 * Maps the three span status codes to ActivityStatusCode by name; any other value becomes Unset.
 */
using BELLAREN.Infrastructure.Tracing;
using System.Diagnostics;

internal class SpanStatusMapper
{
	public static ActivityStatusCode ToActivityStatusCode(SpanStatusCode statusCode)
	{
		return statusCode switch
		{
			SpanStatusCode.Unset => ActivityStatusCode.Unset,
			SpanStatusCode.Ok => ActivityStatusCode.Ok,
			SpanStatusCode.Error => ActivityStatusCode.Error,
			_ => ActivityStatusCode.Unset,
		};
	}
}
