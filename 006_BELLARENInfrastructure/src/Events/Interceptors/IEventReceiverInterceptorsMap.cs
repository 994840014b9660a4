using System.Collections.Generic;

namespace BELLAREN.Infrastructure.Events.Interceptors
{
    /// <summary>
    /// Uporządkowana lista interceptorów odbioru zdarzenia.
    /// </summary>
    public interface IEventReceiverInterceptorsMap
    {
        IReadOnlyList<IEventReceiverInterceptor> GetOrdered();
    }
}
