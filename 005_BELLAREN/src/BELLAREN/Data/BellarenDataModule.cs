/*
 * Sets up the data layer at startup. Configure puts the repository, transaction, connection and
 * domain-log services into the container. RegisterAsync adds a fixed list of further startup
 * modules to the setup root, including the NHibernate and EF modules.
 */
using BELLAREN.Data.Connection;
using BELLAREN.Data.Core;
using BELLAREN.Data.Repository;
using BELLAREN.Data.Transaction;
using BELLAREN.Infrastructure;
using System.Threading.Tasks;

namespace BELLAREN.Data
{
    public class BellarenDataModule : StartupModuleBase
    {
        public override string Name => GetType().Name;

        public override void Configure(Infrastructure.IoC.IRegistrationBuilder builder)
        {
            // The general repository is the only service here registered as a singleton, so one
            // instance is shared across all scopes; every other service gets a new instance per
            // scope.
            builder.Register<FakeGeneralRepository>().As<IGeneralRepository>(null).Singleton();
            builder.Register<ConfiguredRepositoryProvider<IGeneralRepository>>().As<IRepositoryProvider<IGeneralRepository>>(null).Scoped();
            builder.Register<DbTransactionFactory>().As<IDbTransactionFactory>(null).Scoped();
            // TransactionCallbacks is registered under its own concrete type, so consumers resolve
            // the class directly rather than an interface.
            builder.Register<TransactionCallbacks>().As<TransactionCallbacks>(null).Scoped();
            builder.Register<DbConnectionManager>().As<IDbConnectionManager>(null).Scoped();
            builder.Register<TransactionDomainsLog>().As<ITransactionDomainsLog>(null).Scoped();           
        }

        public override Task RegisterAsync(ISetupRoot root)
        {
            // Modules are only added to the root here; RegisterAsync does no asynchronous work, so
            // it returns an already completed task.
            root.AddStartupModule<SchemaStartupModule>();
            root.AddStartupModule<GeneralStartupModule>();
            root.AddStartupModule<EntityMappingStartupModule>();
            root.AddStartupModule<ConnectionStartupModule>();
            root.AddStartupModule<AuditStartupModule>();
            root.AddStartupModule<NHibernateStartupModule>();
            root.AddStartupModule<WarmupStartupModule>();
            root.AddStartupModule<UnitOfWorkStartupModule>();
            root.AddStartupModule<RepositoryStartupModule>();
            root.AddStartupModule<NotificationStartupModule>();
            root.AddStartupModule<LoggingStartupModule>();
            root.AddStartupModule<BELLAREN.DataEf.EfStartupModule>();

            return Task.CompletedTask;
        }
    }
}
