using System;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.Migrations;

internal interface IUpgradeModuleLifecycle
{
    Task BeforeAsync(IContainerScope scope, IUpgradeModuleDescriptor module);

    Task ExecuteAsync(IContainerScope scope, IUpgradeModuleDescriptor module, Func<Task> next);

    Task AfterAsync(IContainerScope scope, IUpgradeModuleDescriptor module);
}
