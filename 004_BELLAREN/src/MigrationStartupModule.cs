/*
 * Registers the migration upgrade module and DatabaseMigrator as singletons and adds
 * FluentMigrator core services and console logging to the service collection.
 */
using FluentMigrator.Runner;
using FluentMigrator.Runner.Initialization;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.Migrations;
using Microsoft.Extensions.DependencyInjection;

internal class MigrationStartupModule : StartupModuleBase, IServiceCollectionInitializer
{
    public override string Name => StringTable.GetString(26706);

    public override void Configure(IRegistrationBuilder registrar)
    {
        registrar.Register<MigrationUpgradeModule>().As<IUpgradeModule>().Singleton();
        // DatabaseMigrator is registered under its own class, so consumers resolve it by concrete
        // type, and its one instance keeps the timeout read at construction.
        registrar.Register<DatabaseMigrator>().As<DatabaseMigrator>().Singleton();
    }

    public void InitializeServiceCollection(IServiceCollection serviceCollection)
    {
        serviceCollection
            .AddFluentMigratorCore()
            .Configure<TypeFilterOptions>(o =>
            {
            })
            .AddLogging(lb => lb.AddFluentMigratorConsole())
            .BuildServiceProvider(false);
    }
}
