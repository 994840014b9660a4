using BELLAREN.Infrastructure.Commands;

namespace BELLAREN.Infrastructure.CommandGateway.ChannelResolvers
{
    /// <summary>
    /// Odczytuje kanał komendy z atrybutów jej typu.
    /// </summary>
    public interface IChannelAttributeReader
    {
        bool TryGet(ChannelDescriptorType type, ICommandDto command, out ChannelDescriptor channel);
    }
}
