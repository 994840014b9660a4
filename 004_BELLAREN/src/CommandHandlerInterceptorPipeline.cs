/*
 * Runs a command through the ordered interceptors around its handler. PreHandle awaits each
 * interceptor's PreHandle in turn, and Handle passes the handler call through a chain built from
 * the same list. PostHandle threads the result through every interceptor's PostHandle. Each phase
 * runs inside its own tracing span.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BELLAREN.Core.Commands;
using BELLAREN.Core.Commands.Interceptors;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.Tracing;

internal class CommandHandlerInterceptorPipeline : ICommandHandlerInterceptors
{
    private static readonly ITracer tracer = TraceManager.Get<CommandHandlerInterceptorPipeline>();

    private readonly IReadOnlyList<ICommandHandlerInterceptor> interceptors;
    private readonly ICommandInterceptor resultChain;

    public CommandHandlerInterceptorPipeline(ICommandHandlerInterceptorsMap interceptorMap, ICollectionBuilder<ICommandHandlerInterceptor, ICommandInterceptor> resultChainBuilder)
    {
        if (interceptorMap == null) throw new ArgumentNullException(nameof(interceptorMap));
        if (resultChainBuilder == null) throw new ArgumentNullException(nameof(resultChainBuilder));

        // The list is fetched once and shared by all three phases, and the result chain is built
        // from it too, so every phase sees the same interceptors in the same order.
        this.interceptors = interceptorMap.GetOrdered();
        this.resultChain  = resultChainBuilder.Build(this.interceptors);
    }

    public async Task PreHandle(IContainerScope scope, ICommandDto command)
    {
        using (var span = tracer.StartSpan($"CommandProcessor.{nameof(PreHandle)}"))
            foreach (var item in interceptors)
                await item.PreHandle(scope, command);
    }

    public async Task<object> Handle(IContainerScope scope, ICommandDto command, Func<Task<object>> handle)
    {
        // A null chain means the handler is called directly, with no interceptor wrapping it.
        using (var span = tracer.StartSpan($"CommandProcessor.{nameof(Handle)}"))
            return resultChain != null
                 ? await resultChain.HandleCommandAsync(scope, command, handle)
                 : await handle();
    }

    public async Task<object> PostHandle(IContainerScope scope, ICommandDto command, object result)
    {
        object output = result;

        // Each interceptor receives the previous one's output; with A then B, B gets A's return
        // value and the method returns B's.
        using (var span = tracer.StartSpan($"CommandProcessor.{nameof(PostHandle)}"))
            foreach (var item in interceptors)
                output = await item.PostHandle(scope, command, output);

        return output;
    }
}
