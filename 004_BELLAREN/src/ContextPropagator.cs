/*
 * Moves span context across process boundaries with OpenTelemetry's default text map propagator.
 * It writes a SpanContext plus the current baggage into a carrier, and reads one back.
 */
using BELLAREN.Infrastructure.Tracing;
using OpenTelemetry;
using OpenTelemetry.Context.Propagation;
using System;
using System.Collections.Generic;

internal class ContextPropagator : IContextPropagator
{
	public static ContextPropagator Instance { get; }
		= new ContextPropagator();

	public void Inject<T>(ISpanContext context, T carrier, Action<T, string, string> setter)
	{
		// Only SpanContext instances can be injected; other implementations throw.
		if (context is SpanContext spanContext)
		{
			var propogationContext = new PropagationContext(spanContext.NativeContext, Baggage.Current);
			Propagators.DefaultTextMapPropagator.Inject(propogationContext, carrier, setter);
		}
		else
		{
			throw new ArgumentException(StringTable.GetString(26447), StringTable.GetString(26309));
		}
	}

	public ISpanContext Extract<T>(T carrier, Func<T, string, IEnumerable<string>> getter)
	{
		// Extraction starts from an empty context, so a carrier with no trace data yields a
		// SpanContext wrapping a default ActivityContext, never null.
		var propogationContext = Propagators.DefaultTextMapPropagator.Extract(
			new PropagationContext(default, default), carrier, getter);

		return new SpanContext(propogationContext.ActivityContext);
	}
}
