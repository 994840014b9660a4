/*
 * Registers the NHibernate session factory, repository providers and session store. At start it
 * hands the container's logger factory to NHibernate before the base start runs.
 */
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.IoC;
using Microsoft.Extensions.Logging;

class NHibernateStartupModule : StartupModuleBase
{
    public override string Name => GetType().Name;

    public override void Configure(IRegistrationBuilder builder)
    {
        builder.Register<ConfigurationSource>().As<ISessionFactoryProvider>(null).Singleton();
        // Two implementations are registered under the same IOrmRepositoryProvider interface, both
        // per scope.
        builder.Register<NhRepositoryProvider>().As<BELLAREN.Data.RepositoryProvider.IOrmRepositoryProvider>(null).Scoped();
        builder.Register<OrmRepositoryProvider>().As<BELLAREN.Data.RepositoryProvider.IOrmRepositoryProvider>(null).Scoped();
        builder.Register<NhSessionStore>().As<ISessionProvider>(null).Scoped();
    }

    public override void Start(IStartupContext context)
    {
        // NHibernate logging goes through the ILoggerFactory resolved from the container.
        Microsoft.Extensions.Logging.NHibernateLoggerProviderExtensions.UseAsNHibernateLoggerProvider(context.Container.Resolve<ILoggerFactory>());
        base.Start(context);
    }
}
