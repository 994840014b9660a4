/*
 * Wraps one Activity as a span: setters and events write straight to the activity, and attributes
 * and events are only written while it is recording. For root spans, Start clears the ambient
 * activity before starting and End puts it back. That way a root span neither takes the
 * surrounding activity as its parent nor leaves the ambient context empty after it ends.
 */
using BELLAREN.Infrastructure.Tracing;
using System;
using System.Diagnostics;

internal class ActivitySpan : ISpan
{
	private readonly Activity _activity;
	private readonly bool _isRootSpan;
	/// <summary>
	/// Holds the activity that was current when a root span started; it is set only by
	/// StartActivity and restored by StopActivity.
	/// </summary>
	private Activity _previousActivity;

	public ISpanContext Context => new SpanContext(_activity.Context);
	public bool IsRecording => _activity.IsAllDataRequested;
	public string Name => _activity.DisplayName;
	public SpanKind Kind => SpanKindMapper.ToSpanKind(_activity.Kind);

	/// <summary>
	/// Returns a separate collection built from the activity's tags, so setting values on it does
	/// not change the span.
	/// </summary>
	public ISpanAttributes Attributes => new SpanAttributes(_activity.TagObjects);

	public ISpanId ParentSpanId => _activity.ParentSpanId == default ?
		null : new SpanId(_activity.ParentSpanId);

	/// <summary>
	/// Stays null until the activity has been started, since StartTimeUtc is default before then.
	/// </summary>
	public DateTimeOffset? StartTime => _activity.StartTimeUtc == default ? 
		null : new DateTimeOffset(_activity.StartTimeUtc);

	public ActivitySpan(Activity activity, bool isRootSpan)
	{
		_activity = activity;
		_isRootSpan = isRootSpan;
	}

	public ISpan SetStatus(SpanStatus status)
	{
		_activity.SetStatus(SpanStatusMapper.ToActivityStatusCode(status.StatusCode), status.Description);
		return this;
	}

	public ISpan SetStartTime(DateTimeOffset startTimestamp)
	{
		_activity.SetStartTime(startTimestamp.UtcDateTime);
		return this;
	}

	public ISpan UpdateName(string name)
	{
		_activity.DisplayName = name;
		return this;
	}

	/// <summary>
	/// Only a SpanContext is accepted, and the underlying activity only takes a parent id before it
	/// is started.
	/// </summary>
	public ISpan SetParent(ISpanContext parentContext)
	{
		if (parentContext is SpanContext parent)
		{
			_activity.SetParentId(parent.NativeContext.TraceId, parent.NativeContext.SpanId, parent.NativeContext.TraceFlags);
			_activity.TraceStateString = parent.NativeContext.TraceState;
		}
		else
		{
			throw new ArgumentException(StringTable.GetString(26244), StringTable.GetString(26008));
		}

		return this;
	}

	public ISpan SetAttribute(string attributeKey, string attributeValue)
	{
		SetAttribute(attributeKey, (object)attributeValue);
		return this;
	}

	public ISpan SetAttribute(string attributeKey, bool attributeValue)
	{
		SetAttribute(attributeKey, (object)attributeValue);
		return this;
	}

	public ISpan SetAttribute(string attributeKey, int attributeValue)
	{
		SetAttribute(attributeKey, (object)attributeValue);
		return this;
	}

	public ISpan SetAttribute(string attributeKey, long attributeValue)
	{
		SetAttribute(attributeKey, (object)attributeValue);
		return this;
	}

	public ISpan SetAttribute(string attributeKey, double attributeValue)
	{
		SetAttribute(attributeKey, (object)attributeValue);
		return this;
	}

	public ISpan SetAttribute(string attributeKey, string[] attributeValue)
	{
		SetAttribute(attributeKey, (object)attributeValue);
		return this;
	}

	public ISpan SetAttribute(string attributeKey, int[] attributeValue)
	{
		SetAttribute(attributeKey, (object)attributeValue);
		return this;
	}

	public ISpan SetAttribute(string attributeKey, long[] attributeValue)
	{
		SetAttribute(attributeKey, (object)attributeValue);
		return this;
	}

	public ISpan SetAttribute(string attributeKey, double[] attributeValue)
	{
		SetAttribute(attributeKey, (object)attributeValue);
		return this;
	}

	public ISpan AddEvent(string name)
	{
		InternalAddEvent(name);
		return this;
	}

	public ISpan AddEvent(string name, DateTimeOffset startTimestamp)
	{
		InternalAddEvent(name, startTimestamp);
		return this;
	}

	/// <summary>
	/// A null attributes argument matches no pattern, so it also throws ArgumentException.
	/// </summary>
	public ISpan AddEvent(string name, ISpanAttributes attributes)
	{
		var strategy = attributes switch
		{
			SpanAttributes spanAttributes => spanAttributes,
			_ => throw new ArgumentException(
				StringTable.GetString(25542),
				StringTable.GetString(25213)),
		};

		InternalAddEvent(name, collection: strategy?.Tags);
		return this;
	}

	public ISpan AddEvent(string name, DateTimeOffset startTimestamp, ISpanAttributes attributes)
	{
		var strategy = attributes switch
		{
			SpanAttributes spanAttributes => spanAttributes,
			_ => throw new ArgumentException(
				StringTable.GetString(25226),
				StringTable.GetString(25304)),
		};

		InternalAddEvent(name, startTimestamp, strategy?.Tags);
		return this;
	}

	public ISpan Start()
	{
		StartActivity();
		return this;
	}

	public ISpan Start(DateTimeOffset startTimestamp)
	{
		StartActivity();
		_activity.SetStartTime(startTimestamp.UtcDateTime);
		return this;
	}

	private void StartActivity()
	{
		// Activity.Start adopts Activity.Current as parent when no parent id is set, and a root
		// span was created with an empty parent context, so the current activity is saved and
		// cleared first.
		if (_isRootSpan)
		{
			_previousActivity = Activity.Current;
			Activity.Current = default;
			_activity.Start();
			return;
		}

		_activity.Start();
	}

	public void End()
	{
		StopActivity();
	}

	private void StopActivity()
	{
		// Stop resets Activity.Current to the activity's own Parent, which is null for a root
		// span. For example, with request activity A current, starting root span R and ending it
		// would leave Current null, so A is put back, but only when R was still current.
		var wasCurrent = Activity.Current == _activity;
		_activity.Stop();
		if (_isRootSpan && wasCurrent)
		{
			Activity.Current = _previousActivity;
		}
	}

	public void End(DateTimeOffset endTimestamp)
	{
		// Setting the end time first gives the activity a duration, so Stop keeps it instead of
		// stamping the current time.
		_activity.SetEndTime(endTimestamp.UtcDateTime);
		StopActivity();
	}

	public ISpan RecordException(Exception e, bool escaped = true)
	{
		// The span is marked failed only when the exception escaped; the exception event is added
		// either way while recording.
		if (escaped)
		{
			_activity.SetStatus(ActivityStatusCode.Error);
		}

		var type = e.GetType();
		// The event name joins the exception type's full name and its assembly's simple name with
		// a separator from the string table.
		var name = type.FullName + StringTable.GetString(25321) + type.Assembly.GetName().Name;

		return AddExceptionEvent(name, e.Message, e.ToString());
	}

	public void Dispose() => _activity.Dispose();

	private ISpan AddExceptionEvent(string name, string message, string stackTrace)
	{
		var attributes = new SpanAttributes();

		if (!string.IsNullOrWhiteSpace(name))
		{
			attributes.SetAttribute(StringTable.GetString(24895), name);
		}

		if (!string.IsNullOrWhiteSpace(stackTrace))
		{
			attributes.SetAttribute(StringTable.GetString(24905), stackTrace);
		}

		if (!string.IsNullOrWhiteSpace(message))
		{
			attributes.SetAttribute(StringTable.GetString(24946), message);
		}

		// No event is added when all three values are null or whitespace.
		if (attributes.Tags.Count > 0)
		{
			InternalAddEvent(StringTable.GetString(24928), 
				collection: attributes.Tags);
		}

		return this;
	}

	private void SetAttribute(string attributeKey, object attributeValue)
	{
		// Attributes are skipped when the activity is not recording, so values set on an unsampled
		// span are discarded.
		if (IsRecording)
		{
			_activity.SetTag(attributeKey, attributeValue);
		}
	}

	private void InternalAddEvent(string name, DateTimeOffset timestamp = default, ActivityTagsCollection collection = null)
	{
		if (IsRecording)
		{
			// A default timestamp makes ActivityEvent use the current UTC time.
			_activity.AddEvent(new ActivityEvent(name, timestamp, collection));
		}
	}
}
