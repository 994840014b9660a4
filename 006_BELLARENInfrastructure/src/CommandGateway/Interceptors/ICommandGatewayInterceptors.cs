using System.Threading.Tasks;
using BELLAREN.Infrastructure.CommandGateway.ServiceChannels;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.IoC;

namespace BELLAREN.Infrastructure.CommandGateway.Interceptors
{
    /// <summary>
    /// Uruchamia wszystkie interceptory przed wysłaniem komendy.
    /// </summary>
    public interface ICommandGatewayInterceptors
    {
        Task PreSend(IContainerScope scope, IServiceChannel channel, ICommandDto command);
    }
}
