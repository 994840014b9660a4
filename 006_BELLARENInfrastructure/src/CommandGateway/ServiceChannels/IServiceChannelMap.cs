using System;

namespace BELLAREN.Infrastructure.CommandGateway.ServiceChannels
{
    /// <summary>
    /// Mapa rodzaju kanału na typ implementacji kanału.
    /// </summary>
    public interface IServiceChannelMap
    {
        void RegisterServiceChannel<TServiceChannel>(ChannelDescriptorType type) where TServiceChannel : IServiceChannel;

        Type GetServiceChannelType(ChannelDescriptor channelDescriptor);
    }
}
