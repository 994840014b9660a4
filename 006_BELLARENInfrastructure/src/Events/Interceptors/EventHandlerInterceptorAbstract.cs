using System;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.IoC;

namespace BELLAREN.Infrastructure.Events.Interceptors
{
    /// <summary>
    /// Interceptor, który niczego nie zmienia; podklasy nadpisują tylko potrzebne etapy.
    /// </summary>
    public abstract class EventHandlerInterceptorAbstract : IEventHandlerInterceptor
    {
        public virtual int Order => 0;

        public virtual Task PreHandle(IContainerScope scope, IEvent @event) => Task.CompletedTask;

        public virtual Task Handle(IContainerScope scope, IEvent @event, Func<Task> next) => next();

        public virtual Task PostHandle(IContainerScope scope, IEvent @event) => Task.CompletedTask;
    }
}
