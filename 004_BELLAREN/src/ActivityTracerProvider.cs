/*
 * Hands out tracers over a new ActivitySource with one fixed name on every call; the requested
 * type is not used.
 */
using BELLAREN.Infrastructure.Tracing;
using System;
using System.Diagnostics;

internal class ActivityTracerProvider : ITracerProvider
{
	public ITracer Get<T>()
	{
		var type = typeof(T);
		return Get(type);
	}

	public ITracer Get(Type type)
	{
		var activitySource = new ActivitySource(StringTable.GetString(26135));
		return new ActivitySourceTracer(activitySource);
	}
}
