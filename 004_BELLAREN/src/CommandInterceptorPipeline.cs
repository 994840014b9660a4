/*
 * Runs every registered gateway interceptor's PreSend before a command is sent, reading the list
 * from the interceptors map on each call.
 */
using BELLAREN.Infrastructure.CommandGateway.Interceptors;
using BELLAREN.Infrastructure.CommandGateway.ServiceChannels;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.IoC;
using System;
using System.Threading.Tasks;

internal class CommandInterceptorPipeline : ICommandGatewayInterceptors
{
    #region Atrybuty

    private readonly ICommandGatewayInterceptorsMap interceptorsMap;

    #endregion Atrybuty

    #region Konstruktor

    public CommandInterceptorPipeline(ICommandGatewayInterceptorsMap interceptorsMap)
    {
        // The map is required, so a null map fails at construction rather than on the first send.
        if (interceptorsMap == null)
        {
            throw new ArgumentNullException(nameof(interceptorsMap));
        }

        this.interceptorsMap = interceptorsMap;
    }

    #endregion Konstruktor

    #region IInterceptors

    public async Task PreSend(IContainerScope scope, IServiceChannel channel, ICommandDto command)
    {
        var interceptors = interceptorsMap.Get();
        // Interceptors are awaited one after another in the order the map returns them; an
        // exception from one stops the rest and propagates to the caller.
        foreach (var interceptor in interceptors)
        {
            await interceptor.PreSend(scope, channel, command);
        }
    }

    #endregion IInterceptors
}
