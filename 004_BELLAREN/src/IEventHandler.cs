using System;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.Events;
using BELLAREN.Infrastructure.IoC;

internal interface IEventHandler : IConsumer<IEventHandler>
{
    Task HandleEventAsync(IContainerScope scope, IEvent @event, Func<Task> next);
}
