using System;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.IoC;

internal interface IScopedInvoker : IConsumer<IScopedInvoker>
{
    Task UpgradeAsync(IContainerScope scope, Func<Task> next);
}
