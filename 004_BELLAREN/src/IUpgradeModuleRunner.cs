using System;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.Migrations;

internal interface IUpgradeModuleRunner : IConsumer<IUpgradeModuleRunner>
{
    Task UpgradeAsync(IContainerScope scope, IUpgradeModuleDescriptor module, Func<Task> next);
}
