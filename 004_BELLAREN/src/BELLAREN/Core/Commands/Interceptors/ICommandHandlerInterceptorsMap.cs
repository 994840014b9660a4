using System.Collections.Generic;

namespace BELLAREN.Core.Commands.Interceptors
{
    /// <summary>
    /// Uporządkowana lista interceptorów handlera komendy.
    /// </summary>
    public interface ICommandHandlerInterceptorsMap
    {
        IReadOnlyList<ICommandHandlerInterceptor> GetOrdered();
    }
}
