/*
 * Describes one timed operation in a trace: its context, name, kind, attributes, optional parent
 * id and start time, along with the calls that change them. Every setter, each AddEvent overload,
 * both Start overloads and RecordException return ISpan, so calls can be chained. End and
 * End(timestamp) return nothing and close the chain. Because ISpan extends IDisposable, a span can
 * be held in a using block.
 */
using System;

namespace BELLAREN.Infrastructure.Tracing;

public interface ISpan : IDisposable
{
    ISpanContext Context { get; }
    bool IsRecording { get; }
    string Name { get; }
    SpanKind Kind { get; }
    ISpanAttributes Attributes { get; }
    /// <summary>
    /// Nullable, so a span may have no parent id.
    /// </summary>
    ISpanId? ParentSpanId { get; }
    /// <summary>
    /// Nullable, so a span may have no start time yet.
    /// </summary>
    DateTimeOffset? StartTime { get; }

    ISpan SetStatus(SpanStatus value);
    ISpan SetStartTime(DateTimeOffset startTime);
    ISpan UpdateName(string name);
    ISpan SetParent(ISpanContext parentSpanContext);
    ISpan SetAttribute(string key, string value);
    ISpan SetAttribute(string key, bool value);
    ISpan SetAttribute(string key, int value);
    ISpan SetAttribute(string key, long value);
    ISpan SetAttribute(string key, double value);
    ISpan SetAttribute(string key, string[] value);
    ISpan SetAttribute(string key, int[] value);
    ISpan SetAttribute(string key, long[] value);
    ISpan SetAttribute(string key, double[] value);

    ISpan AddEvent(string name);
    ISpan AddEvent(string name, DateTimeOffset timestamp);
    ISpan AddEvent(string name, ISpanAttributes attributes);
    ISpan AddEvent(string name, DateTimeOffset timestamp, ISpanAttributes attributes);

    ISpan Start();
    ISpan Start(DateTimeOffset startTimestamp);
    void End();
    void End(DateTimeOffset endTimestamp);

    /// <summary>
    /// setErrorStatus defaults to true when the caller leaves it out.
    /// </summary>
    ISpan RecordException(Exception exception, bool setErrorStatus = true);
}
