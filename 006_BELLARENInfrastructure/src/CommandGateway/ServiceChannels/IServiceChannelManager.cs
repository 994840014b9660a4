namespace BELLAREN.Infrastructure.CommandGateway.ServiceChannels
{
    /// <summary>
    /// Dostarcza kanał dla deskryptora.
    /// </summary>
    public interface IServiceChannelManager
    {
        IServiceChannel GetServiceChannel(ChannelDescriptor channel);
    }
}
