using System.Collections.Generic;

namespace BELLAREN.Infrastructure.Events.Interceptors
{
    /// <summary>
    /// Uporządkowana lista interceptorów handlera zdarzenia.
    /// </summary>
    public interface IEventHandlerInterceptorsMap
    {
        IReadOnlyList<IEventHandlerInterceptor> GetOrdered();
    }
}
