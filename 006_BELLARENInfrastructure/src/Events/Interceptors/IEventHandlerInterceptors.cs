using System;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.IoC;

namespace BELLAREN.Infrastructure.Events.Interceptors
{
    /// <summary>
    /// Wszystkie interceptory handlera zdarzenia razem.
    /// </summary>
    public interface IEventHandlerInterceptors
    {
        Task PreHandle(IContainerScope scope, IEvent @event);

        Task Handle(IContainerScope scope, IEvent @event, Func<Task> next);

        Task PostHandle(IContainerScope scope, IEvent @event);
    }
}
