using System;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.IoC;

internal interface IScopedInvoker : IConsumer<IScopedInvoker>
{
    Task InvokeAsync(IContainerScope scope, Func<Task> next);
}
