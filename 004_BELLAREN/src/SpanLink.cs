/*
 * Wraps an ActivityLink that the tracer passes to CreateActivity through NativeLink; Attributes
 * copies the link's tags and is empty when there are none.
 */
using BELLAREN.Infrastructure.Tracing;
using System.Diagnostics;

internal class SpanLink : ISpanLink
{
	private readonly ActivityLink _activityLink;
	internal ActivityLink NativeLink => _activityLink;

	public ISpanContext Context => new SpanContext(NativeLink.Context);
	public ISpanAttributes Attributes => new SpanAttributes(NativeLink.Tags);

	public SpanLink(ActivityLink activityLink)
	{
		_activityLink = activityLink;
	}
}
