using System.Threading.Tasks;
using BELLAREN.Infrastructure.CommandGateway.ServiceChannels;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.IoC;

namespace BELLAREN.Infrastructure.CommandGateway.Interceptors
{
    /// <summary>
    /// Interceptor wywoływany przed wysłaniem komendy.
    /// </summary>
    public interface ICommandGatewayInterceptor
    {
        Task PreSend(IContainerScope scope, IServiceChannel serviceChannel, ICommandDto cmd);
    }
}
