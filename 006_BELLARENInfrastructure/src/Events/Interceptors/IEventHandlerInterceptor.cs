using System;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.IoC;

namespace BELLAREN.Infrastructure.Events.Interceptors
{
    /// <summary>
    /// Interceptor handlera zdarzenia: przed, wokół i po wywołaniu. Wyższy Order działa pierwszy.
    /// </summary>
    public interface IEventHandlerInterceptor
    {
        int Order { get; }

        Task PreHandle(IContainerScope scope, IEvent @event);

        Task Handle(IContainerScope scope, IEvent @event, Func<Task> next);

        Task PostHandle(IContainerScope scope, IEvent @event);
    }
}
