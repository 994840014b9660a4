using System;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.Events;
using BELLAREN.Infrastructure.IoC;

internal interface IEventInterceptor : IConsumer<IEventInterceptor>
{
    Task InterceptEventAsync(IContainerScope scope, IEvent @event, Func<Task> next);
}
