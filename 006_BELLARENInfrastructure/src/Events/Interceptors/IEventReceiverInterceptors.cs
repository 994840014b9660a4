using System;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.IoC;

namespace BELLAREN.Infrastructure.Events.Interceptors
{
    /// <summary>
    /// Wszystkie interceptory odbioru zdarzenia razem.
    /// </summary>
    public interface IEventReceiverInterceptors
    {
        Task PreReceive(IContainerScope scope, IEvent @event);

        Task Receive(IContainerScope scope, IEvent @event, Func<Task> dispatch);

        Task PostReceive(IContainerScope scope, IEvent @event);
    }
}
