using System;
using BELLAREN.Infrastructure.Tracing;

/// <summary>
/// Hands out tracers from the default provider. It starts with the ActivityTracerProvider, so tracers
/// taken before TracingModule runs (static fields) are activity-source tracers that start recording
/// once the module's TracerProvider listens to their source.
/// </summary>
public static class TraceManager
{
    private static ITracerProvider defaultProvider = new ActivityTracerProvider();

    public static ITracer Get<T>() => defaultProvider.Get<T>();

    public static ITracer Get(Type type) => defaultProvider.Get(type);

    public static void SetDefaultProvider(ITracerProvider provider)
    {
        defaultProvider = provider ?? throw new ArgumentNullException(nameof(provider));
    }
}
