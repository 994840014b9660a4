using System;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.Commands;

namespace BELLAREN.Infrastructure.CommandGateway.ServiceChannels
{
    /// <summary>
    /// Kanał, którym komenda trafia do adresata.
    /// </summary>
    public interface IServiceChannel : IDisposable
    {
        ChannelDescriptorType Type { get; }

        Task Send(ICommandDto command);

        Task<TResponse> SendAndReceive<TResponse>(ICommandDto command);
    }
}
