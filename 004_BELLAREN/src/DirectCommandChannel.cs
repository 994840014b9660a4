/*
 * Sends a command in-process. It opens a child container scope, copies the caller's propagated
 * context, action history and HTTP context into it, and lets the scope's command dispatcher handle
 * the command. Send takes the same path and discards the result.
 */
using BELLAREN.AppCommon.Commands;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.CommandGateway;
using BELLAREN.Infrastructure.CommandGateway.ServiceChannels;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.Tracing;
using System;
using System.Threading.Tasks;

internal class DirectCommandChannel : IServiceChannel
{
    #region Atrybuty

    private static readonly ITracer tracer = TraceManager.Get<DirectCommandChannel>();
    private readonly IContextProvider contextProvider;
    private readonly IContainerScope container;

    #endregion Atrybuty

    #region Konstruktor

    public DirectCommandChannel(IContextProvider context, IContainerScope container)
    {
        this.contextProvider = context;
        this.container = container;
    }

    #endregion Konstruktor

    #region IServiceChannel

    public ChannelDescriptorType Type => ChannelDescriptorType.LocalService;

    public async Task Send(ICommandDto command)
    {
        await SendAndReceive<object>(command);
       
    }

    public async Task<TResponse> SendAndReceive<TResponse>(ICommandDto command)
    {
        using (var span = tracer.StartSpan("BELLAREN.AppCommon.CommandGateway.ServiceChannels.HttpServiceChannel.SendAndReceive"))
        {
            // Resolved from the outer container before the child scope exists, so the child's HTTP
            // context can be linked to it as its parent.
            var httpContext = container.Resolve<IHttpContext>();
            using (var scope = container.CreateScope())
            {

                var contextPropagation = contextProvider.Get();
                // Context is copied only when the caller has one; otherwise the scope's provider
                // is left untouched.
                if (contextPropagation != null)
                {
                    scope.Resolve<IContextProvider>().Set(contextPropagation);
                }

                // The null-conditional skips registration when the scope resolves no history.
                scope.Resolve<IActionsScopeHistory>()?.Register(container.Resolve<IActionsScopeHistory>(), command);

                var infoContext = scope.Resolve<IHttpContext>();
                if(infoContext is IHttpContextParentInitialize info)
                {
               
                    info.SetParent(httpContext);
                }

                // The dispatcher's result is cast directly, so a result that does not match
                // TResponse throws InvalidCastException.
                var result = (TResponse) await scope.Resolve<ICommandDispatcher>().Handle(command);

                return result;
            }
        }
    }

    public void Dispose()
    {
    }

    #endregion IServiceChannel
}
