using System.Collections.Generic;

namespace BELLAREN.Core.Commands.Interceptors
{
    /// <summary>
    /// Uporządkowana lista interceptorów odbioru komendy.
    /// </summary>
    public interface ICommandReceiverInterceptorsMap
    {
        IReadOnlyList<ICommandReceiverInterceptor> GetOrdered();
    }
}
