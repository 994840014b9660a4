using System.Collections.Generic;

namespace BELLAREN.Infrastructure.CommandGateway.Interceptors
{
    /// <summary>
    /// Rejestr interceptorów bramki komend.
    /// </summary>
    public interface ICommandGatewayInterceptorsMap
    {
        List<ICommandGatewayInterceptor> Get();

        void Register(ICommandGatewayInterceptor interceptor);
    }
}
