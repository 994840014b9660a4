/*
 * Returns a tracer for a type, given either as a generic argument or as a Type.
 */
using System;

namespace BELLAREN.Infrastructure.Tracing;

public interface ITracerProvider
{
    ITracer Get<T>();
    ITracer Get(Type type);
}
