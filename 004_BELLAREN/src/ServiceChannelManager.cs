/*
 * Turns a channel descriptor into a live service channel by looking up the registered channel type
 * and resolving it from the container scope.
 */
using BELLAREN.Infrastructure.CommandGateway.ServiceChannels;
using BELLAREN.Infrastructure.IoC;
using System;

internal class ServiceChannelManager : IServiceChannelManager
{
    #region Atrybuty

    private readonly IServiceChannelMap serviceChannelMap;
    private readonly IContainerScope containerScope;

    #endregion Atrybuty

    #region Konstruktor

    public ServiceChannelManager(IServiceChannelMap serviceChannelMap, IContainerScope containerScope)
    {
        this.serviceChannelMap = serviceChannelMap;
        this.containerScope = containerScope;
    }

    #endregion Konstruktor

    #region IServiceChannelManager

    public IServiceChannel GetServiceChannel(BELLAREN.Infrastructure.CommandGateway.ChannelDescriptor channel)
    {
        if (channel == null)
        {
            throw new ArgumentNullException(nameof(channel));
        }

        var type = serviceChannelMap.GetServiceChannelType(channel);

        // A descriptor type with no registered channel class raises ArgumentNullException.
        if (type == null)
            throw new ArgumentNullException("Nie znaleziono kanału obsługi dla zadanego deskryptora");

        // If the resolved object does not implement IServiceChannel, the as-cast yields null
        // instead of throwing.
        return containerScope.Resolve(type) as IServiceChannel;
    }

    #endregion IServiceChannelManager
}
