/*
 * Startup module for the test role. Configure registers this assembly's command handlers, its
 * NHibernate and EF mappings and repositories, and FakeMessageGateway as the IMessageGateway. Run
 * resolves the clock inside a short-lived scope and then calls the base Run. Register adds the
 * assembly containing M01Initialize as a FluentMigrator source under the key "TEST", the same key
 * the NHibernate repositories return as ContainerKey.
 */
using BELLAREN.DataNh.Core;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.Logging;
using BELLAREN.Infrastructure.Messaging.Ports;
using BELLAREN.Infrastructure.Migrations;
using BellarenTestRole.Migrations;
using BELLAREN.DataEf.Core;

namespace BellarenTestRole
{
    public class TestRole : StartupModuleBase
    {
        private static ILogger Log = LogManager.Get(nameof(TestRole));

        public override void Configure(IRegistrationBuilder builder)
        {
            Log.Trace("Configuring TestRole");

            builder.RegisterCommandHandlersFromAssembly(typeof(TestRole).Assembly);

            // Registered as externally owned, so the container does not dispose the gateway; with
            // it, messages sent through IMessageGateway go nowhere.
            builder.Register<FakeMessageGateway>().As<IMessageGateway>().ExternallyOwned();

            // configure NHibernate related repositories
            builder.RegisterNhModelMappingsFromAssembly(typeof(TestRole).Assembly);
            builder.RegisterAssemblyNhRepositoriesAndProviders(typeof(TestRole).Assembly);

            // configure EF related repositories
            builder.RegisterEfModelMappingsFromAssembly(typeof(TestRole).Assembly);
            builder.RegisterAssemblyEfRepositoriesAndProviders(typeof(TestRole).Assembly);
        }

        public override void Run(IStartupContext context)
        {
            // The scope is disposed as soon as the clock has been resolved.
            using (var s = context.Container.CreateScope())
            {
                var c = s.Resolve<IClock>();
            }

            base.Run(context);
        }

        public override void Register(ISetupRoot root)
        {
            root.RegisterFluentMigratorAssemblyType(typeof(M01Initialize).Assembly, "TEST");
        }
    }
}
