/*
 * Runs the receiver interceptors around command handling in three phases. PreReceive and
 * PostReceive walk the ordered interceptor list one by one. Receive instead hands the command to a
 * single chained interceptor, built from the same list, which wraps the actual processing. Each
 * phase opens its own internal tracing span, which stays open until that phase's awaited work
 * completes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BELLAREN.Core.Commands.Interceptors;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.Tracing;

#nullable enable

internal class ReceiverInterceptorChain : ICommandReceiverInterceptors
{
    private static readonly ITracer _tracer = TraceManager.Get<ReceiverInterceptorChain>();

    private readonly IReadOnlyList<ICommandReceiverInterceptor> _orderedInterceptors;
    private readonly IAsyncCommandInterceptor? _chainedInterceptors;

    public ReceiverInterceptorChain(
        ICommandReceiverInterceptorsMap interceptorsMap,
        ICollectionBuilder<ICommandReceiverInterceptor, IAsyncCommandInterceptor> interceptorChainBuilder
    ) {
        if (null == interceptorsMap) throw new ArgumentNullException(nameof(interceptorsMap));
        if (null == interceptorChainBuilder) throw new ArgumentNullException(nameof(interceptorChainBuilder));

        // The list is read once here, and the chain is built from that same list so all three
        // phases agree on order.
        _orderedInterceptors = interceptorsMap.GetOrdered();
        _chainedInterceptors = interceptorChainBuilder.Build(_orderedInterceptors);
    }

    public async Task PreReceive(IContainerScope containerScope, ICommandDto commandDto)
    {
        using ISpan span = _tracer.StartSpan($"CommandReceiverInterceptors::PreReceive()", SpanKind.Internal);
        
        // Sequential: each interceptor finishes before the next starts, and an exception stops the
        // remaining ones.
        foreach (ICommandReceiverInterceptor interceptor in _orderedInterceptors)
            await interceptor.PreReceive(containerScope, commandDto);
    }

    public async Task<object?> Receive(IContainerScope containerScope, ICommandDto commandDto, Func<Task<object?>> processCommand)
    {
        using ISpan span = _tracer.StartSpan($"CommandReceiverInterceptors::Receive()", SpanKind.Internal);
        
        // When the builder returned no chain, the command is processed directly with nothing
        // wrapped around it.
        return await (_chainedInterceptors != null
            ? _chainedInterceptors.InterceptAsync(containerScope, commandDto, processCommand)
            : processCommand());
    }

    public async Task PostReceive(IContainerScope containerScope, ICommandDto commandDto)
    {
        using ISpan span = _tracer.StartSpan($"CommandReceiverInterceptors::PostReceive()", SpanKind.Internal);
        
        // Uses the same order as PreReceive, not the reverse.
        foreach (ICommandReceiverInterceptor interceptor in _orderedInterceptors)
            await interceptor.PostReceive(containerScope, commandDto);
    }
}
