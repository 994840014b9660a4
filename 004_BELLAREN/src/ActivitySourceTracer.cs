/*
 * Adapts the tracing abstraction onto a System.Diagnostics ActivitySource. Every create or start
 * call checks its attributes, then goes through one private CreateSpan that builds an Activity and
 * wraps it in an ActivitySpan. Nothing is built, and null is returned, when the source has no
 * listeners or sampling drops the span, so callers must handle a null span. Root spans are made
 * with an empty parent context. Other spans take their parent from the given span, the current
 * activity or nothing.
 */
using BELLAREN.Infrastructure.Tracing;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

internal class ActivitySourceTracer : ITracer
{
	private readonly ActivitySource _activitySource;

	public ActivitySourceTracer(ActivitySource source) 
		=> _activitySource = source;

	public string Name => _activitySource.Name;
	public string Version => _activitySource.Version;
	public bool Enabled => _activitySource.HasListeners();

	public ISpan CurrentSpan
	{
		// A current activity counts as a root span when it has no Parent object, and that decides
		// whether its End restores the previously current activity.
		get => Activity.Current is { } span ? 
			new ActivitySpan(span, span.Parent is null) : null;
	}

	public IContextPropagator ContextPropagator => global::ContextPropagator.Instance;
	public ISpanAttributesFactory SpanAttributesFactory => global::SpanAttributesFactory.Instance;

	public ISpan CreateRootSpan(string name, SpanKind kind = SpanKind.Internal, ISpanAttributes attributes = null,
							   IEnumerable<ISpanLink> links = null)
	{
		var spanAttributes = ValidateAttributes(attributes);

		// Links that are not SpanLink instances are dropped by OfType rather than rejected.
		return CreateSpan(
			start: false,
			isRootSpan: true,
			name,
			kind,
			spanAttributes,
			links?.OfType<SpanLink>());
	}

	public ISpan StartRootSpan(string name, SpanKind kind = SpanKind.Internal, ISpanAttributes attributes = null,
							   IEnumerable<ISpanLink> links = null, DateTimeOffset startTimestamp = default)
	{
		var spanAttributes = ValidateAttributes(attributes);

		return CreateSpan(
			start: true,
			isRootSpan: true,
			name,
			kind,
			spanAttributes,
			links?.OfType<SpanLink>(),
			startTimestamp);
	}

	public ISpan CreateSpan(string name, SpanKind kind = SpanKind.Internal, ISpan parent = null,
							   ISpanAttributes attributes = null, IEnumerable<ISpanLink> links = null)
	{
		var spanAttributes = ValidateAttributes(attributes);

		return CreateSpan(
			start: false,
			isRootSpan: false,
			name,
			kind,
			spanAttributes,
			links?.OfType<SpanLink>(),
			parent: parent);
	}

	public ISpan StartSpan(string name, SpanKind kind = SpanKind.Internal, ISpan parent = null, ISpanAttributes attributes = null,
							   IEnumerable<ISpanLink> links = null, DateTimeOffset startTimestamp = default)
	{
		var spanAttributes = ValidateAttributes(attributes);

		return CreateSpan(
			start: true,
			isRootSpan: false,
			name,
			kind,
			spanAttributes,
			links?.OfType<SpanLink>(),
			startTimestamp,
			parent);
	}

	public void Dispose() => _activitySource.Dispose();

	/// <summary>
	/// Only null or the library's own SpanAttributes pass, because the tags are read from its
	/// ActivityTagsCollection; any other ISpanAttributes implementation throws ArgumentException.
	/// </summary>
	private static SpanAttributes ValidateAttributes(ISpanAttributes attributes)
	{
		return attributes switch
		{
			null => null,
			SpanAttributes spanAttributes => spanAttributes,
			_ => throw new ArgumentException(
				StringTable.GetString(26188),
				StringTable.GetString(25962)),
		};
	}

	private ISpan CreateSpan(bool start, bool isRootSpan, string name,
		SpanKind kind = SpanKind.Internal, SpanAttributes attributes = null, 
		IEnumerable<SpanLink> links = null, DateTimeOffset startTimestamp = default, ISpan parent = null)
	{
		// This is the same check as Enabled: with no listener nothing would record the activity,
		// so the caller gets null instead of a span.
		if (!_activitySource.HasListeners())
		{
			return null;
		}

		var activityKind = SpanKindMapper.ToActivityKind(kind);
		var openTelemetryLinks = links?.Select(link => link.NativeLink);

		// Root spans pass a default parent context so they start a new trace. Other spans use the
		// given parent's context, else the current activity's, or a default one when none is
		// current. CreateActivity also returns null when sampling drops the span.
		var activity = _activitySource.CreateActivity(
			name, 
			activityKind, 
			isRootSpan ? default : (parent?.Context as SpanContext)?.NativeContext ?? Activity.Current?.Context ?? default, 
			tags: attributes?.Tags, 
			links: openTelemetryLinks);

		if (activity is null)
		{
			return null;
		}

		var strategy = new ActivitySpan(activity, isRootSpan);

		if (start)
		{
			strategy.Start();
		}

		// The timestamp is applied after Start, so it replaces the start time Start just set; the
		// create paths pass default and keep whatever time a later Start gives.
		if (startTimestamp != default)
		{
			strategy.SetStartTime(startTimestamp.UtcDateTime);
		}

		return strategy;
	}
}
