/*
 * Creates spans for a named, versioned tracer and exposes the propagator and attribute factory
 * that callers need. The Root methods take no parent, while CreateSpan and StartSpan accept an
 * optional parentSpan. The Start methods have the same parameters as the Create methods plus a
 * startTime.
 */
using System;
using System.Collections.Generic;

namespace BELLAREN.Infrastructure.Tracing;

public interface ITracer : IDisposable
{
    bool Enabled { get; }
    /// <summary>
    /// Nullable, so there may be no current span.
    /// </summary>
    ISpan? CurrentSpan { get; }
    string Name { get; }
    string Version { get; }
    IContextPropagator ContextPropagator { get; }
    ISpanAttributesFactory SpanAttributesFactory { get; }

    ISpan CreateRootSpan(
        string name,
        SpanKind kind = SpanKind.Internal,
        ISpanAttributes? initialAttributes = null,
        IEnumerable<ISpanLink>? links = null);

    /// <summary>
    /// startTime defaults to default(DateTimeOffset), which is DateTimeOffset.MinValue. An omitted
    /// start time therefore can't be told apart from an explicit MinValue.
    /// </summary>
    ISpan StartRootSpan(
        string name,
        SpanKind kind = SpanKind.Internal,
        ISpanAttributes? initialAttributes = null,
        IEnumerable<ISpanLink>? links = null,
        DateTimeOffset startTime = default);

    ISpan CreateSpan(
        string name,
        SpanKind kind = SpanKind.Internal,
        ISpan? parentSpan = null,
        ISpanAttributes? initialAttributes = null,
        IEnumerable<ISpanLink>? links = null);

    ISpan StartSpan(
        string name,
        SpanKind kind = SpanKind.Internal,
        ISpan? parentSpan = null,
        ISpanAttributes? initialAttributes = null,
        IEnumerable<ISpanLink>? links = null,
        DateTimeOffset startTime = default);
}
