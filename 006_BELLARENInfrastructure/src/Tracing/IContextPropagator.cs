/*
 * Writes a span context into a carrier of any type and reads one back, using delegates the caller
 * supplies to set and get string values by key.
 */
using System;
using System.Collections.Generic;

namespace BELLAREN.Infrastructure.Tracing;

public interface IContextPropagator
{
    void Inject<T>(ISpanContext context, T carrier, Action<T, string, string> setter);
    ISpanContext Extract<T>(T carrier, Func<T, string, IEnumerable<string>> getter);
}
