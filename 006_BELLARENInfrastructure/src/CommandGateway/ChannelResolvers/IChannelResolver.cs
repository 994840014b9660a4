using BELLAREN.Infrastructure.Commands;

namespace BELLAREN.Infrastructure.CommandGateway.ChannelResolvers
{
    /// <summary>
    /// Wybiera kanał dla komendy.
    /// </summary>
    public interface IChannelResolver
    {
        ChannelDescriptor ResolveChannel(string serviceName, ICommandDto command);
    }
}
