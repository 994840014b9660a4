using System;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.IoC;

namespace BELLAREN.Infrastructure.Events.Interceptors
{
    /// <summary>
    /// Interceptor odbioru zdarzenia: przed, wokół i po przetworzeniu.
    /// </summary>
    public interface IEventReceiverInterceptor
    {
        int Order { get; }

        Task PreReceive(IContainerScope scope, IEvent @event);

        Task Receive(IContainerScope scope, IEvent @event, Func<Task> next);

        Task PostReceive(IContainerScope scope, IEvent @event);
    }
}
