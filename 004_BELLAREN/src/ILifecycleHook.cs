using System;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.IoC;

internal interface ILifecycleHook
{
    Task PreUpgradeAsync(IContainerScope scope);

    Task ExecuteAsync(IContainerScope scope, Func<Task> next);

    Task EndAsync(IContainerScope scope);
}
