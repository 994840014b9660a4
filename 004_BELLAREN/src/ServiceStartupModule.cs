/*
 * Composes the shared service runtime's dependency-injection registrations and its startup
 * sequence. Configure fills the registration builder through static helpers grouped by area:
 * context, commands, interceptor pipelines, migrations, service discovery, and Redis-based
 * locking. RegisterAsync, InitializeAsync and Setup only enlist further startup modules in their
 * tiers. StartAsync works against the built container: it validates configuration, starts the
 * message gateway and publishes it in the gateway registry, then stores the default service name
 * in a static field. DisposeImpl resets the logging manager.
 */
using System;
using System.Threading.Tasks;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.Events;
using BELLAREN.Infrastructure.Events.Interceptors;
using BELLAREN.Infrastructure.Messaging;
using BELLAREN.Infrastructure.Messaging.Ports;
using BELLAREN.Infrastructure.Messaging.Streams;
using BELLAREN.Infrastructure.Reflection;
using BELLAREN.Infrastructure.Redis;
using BELLAREN.Infrastructure.Configuration;
using BELLAREN.Infrastructure.Files;
using BELLAREN.Infrastructure.Locking;
using BELLAREN.Common.Queries;
using BELLAREN.Infrastructure.Migrations.Interceptors;
using BELLAREN.AppCommon.Messaging;
using BELLAREN.AppCommon.Events;
using BELLAREN.AppCommon.Exceptions;
using BELLAREN.Infrastructure.Http;
using BELLAREN.AppCommon.Configuration;
using BELLAREN.Infrastructure.Cache;
using BELLAREN.Infrastructure.CommandGateway.Interceptors;
using BELLAREN.AppCommon.ConfigLoader;
using BELLAREN.Infrastructure.Exceptions;
using BELLAREN.Infrastructure.Logging;
using BELLAREN.Data;
using BELLAREN.Infrastructure.Comparing;
using BELLAREN.Infrastructure.Queues;
using BELLAREN.Core.Commands.Interceptors;

/// <summary>
/// Composition root of the application services.
/// Responsibilities:
/// - Registers dependency-injection services (commands, events, messaging, configuration, locking).
/// - Wires interceptor pipelines for commands, events, the command gateway and db migrations.
/// - Implements the <see cref="StartAsync"/> and <see cref="RegisterAsync"/> startup routines.
/// </summary>
class ServiceStartupModule : StartupModuleBase
{
    /// <inheritdoc/>
    public override string Name => StringTable.GetString(29916);

    /// <summary>Registers command infrastructure: dispatcher, routing maps, URL builders, handler maps.</summary>
    static void RegisterCommandsServices(IRegistrationBuilder builder)
    {
        // The dispatcher is scoped, so each scope gets its own instance, while the URL builder,
        // the maps and the generators below are singletons shared across all scopes.
        builder.Register<CommandDispatcher>().As<ICommandDispatcher>().Scoped();
        builder.Register<CommandUrlBuilder>().As<IHttpCommandUrlBuilder>().Singleton();
        builder.Register<CommandHandlerMap>().As<ICommandHandlerMap>().Singleton();
        builder.Register<CommandChannelMap>().As<ICommandsChannelMap>().Singleton();
        builder.Register<CommandIdentityGenerator>().As<ICommandIdentityGenerator>().Singleton();
        builder.Register<CommandRouteTemplateStrategy>().As<ICommandRouteTemplateStrategy>().Singleton();
    }

    /// <summary>Registers the command context and its provider.</summary>
    static void RegisterCommandContextServices(IRegistrationBuilder builder)
    {
        // The same CommandContext type backs both ICommandContext and IContext, each scoped, so
        // code asking for either interface gets a command context per scope.
        builder.Register<CommandContext>().As<ICommandContext>().Scoped();
        builder.Register<CommandContext>().As<IContext>().Scoped();
        builder.Register<ContextProvider>().As<IContextProvider>().Scoped();
    }

    /// <summary>Wires the interceptors pipeline: command receiver/handler, event receiver/handler, command gateway.</summary>
    static void RegisterInterceptorsServices(IRegistrationBuilder builder)
    {
        // Only the command/event pipelines and the command gateway are wired here; migration
        // interceptors are registered separately from Configure.
        RegisterCommandPipelineInterceptors(builder);
        RegisterCommandGatewayInterceptors(builder);
    }

    /// <summary>
    /// Registers four interceptor pipelines: command receiver, command handler, event receiver and
    /// event handler. Each follows the same shape: a map, a pipeline, a ChainBuilder from
    /// interceptor type to invoker type, and a Func that adapts a single interceptor to the invoker
    /// type.
    /// </summary>
    static void RegisterCommandPipelineInterceptors(IRegistrationBuilder builder)
    {
        // Command receiver interceptors
        builder.Register<ReceiverInterceptorsMap>().As<ICommandReceiverInterceptorsMap>().Singleton();
        builder.Register<ReceiverInterceptorChain>().As<ICommandReceiverInterceptors>().Singleton();
        builder.Register<ChainBuilder<ICommandReceiverInterceptor, IAsyncCommandInterceptor>>()
            .As<ICollectionBuilder<ICommandReceiverInterceptor, IAsyncCommandInterceptor>>().Singleton();
        // This adapter factory has the same two type arguments as the ChainBuilder just above, and
        // it wraps an ICommandReceiverInterceptor as an IAsyncCommandInterceptor.
        builder.RegisterInstanceAs<Func<ICommandReceiverInterceptor, IAsyncCommandInterceptor>>(
            interceptor => new CommandReceiverInterceptorAdapter(interceptor));

        // Command handler interceptors
        builder.Register<CommandHandlerInterceptorsMap>().As<ICommandHandlerInterceptorsMap>().Singleton();
        builder.Register<CommandHandlerInterceptorPipeline>().As<ICommandHandlerInterceptors>().Singleton();
        builder.Register<ChainBuilder<ICommandHandlerInterceptor, ICommandInterceptor>>()
            .As<ICollectionBuilder<ICommandHandlerInterceptor, ICommandInterceptor>>().Singleton();
        // Handler interceptors are adapted to the synchronous ICommandInterceptor, unlike receiver
        // interceptors, which become IAsyncCommandInterceptor.
        builder.RegisterInstanceAs<Func<ICommandHandlerInterceptor, ICommandInterceptor>>(
            interceptor => new CommandHandlerInterceptorAdapter(interceptor));

        // Event receiver interceptors
        builder.Register<EventReceiverInterceptorPipeline>().As<IEventReceiverInterceptors>().Singleton();
        // In this group, OrderedEventReceiverInterceptors provides the map interface, and the
        // pipeline class above provides IEventReceiverInterceptors.
        builder.Register<OrderedEventReceiverInterceptors>().As<IEventReceiverInterceptorsMap>().Singleton();
        builder.Register<ChainBuilder<IEventReceiverInterceptor, IEventInterceptor>>()
            .As<ICollectionBuilder<IEventReceiverInterceptor, IEventInterceptor>>().Singleton();
        builder.RegisterInstanceAs<Func<IEventReceiverInterceptor, IEventInterceptor>>(
            interceptor => new EventReceiverInterceptorAdapter(interceptor));

        // Event handler interceptors
        builder.Register<EventHandlerInterceptors>().As<IEventHandlerInterceptors>().Singleton();
        builder.Register<EventHandlerInterceptorOrderer>().As<IEventHandlerInterceptorsMap>().Singleton();
        builder.Register<ChainBuilder<IEventHandlerInterceptor, IEventHandler>>()
            .As<ICollectionBuilder<IEventHandlerInterceptor, IEventHandler>>().Singleton();
        // Event handler interceptors are adapted straight to IEventHandler, so a wrapped
        // interceptor can stand where an event handler is expected.
        builder.RegisterInstanceAs<Func<IEventHandlerInterceptor, IEventHandler>>(
            interceptor => new EventHandlerInterceptorAdapter(interceptor));
    }

    /// <summary>
    /// Registers migration interceptors at two levels. Per-migration invokers are IScopedInvoker,
    /// built through UpgradeInterceptorChain, and per-module runners are IUpgradeModuleRunner,
    /// built through ModuleUpgradeInterceptorChain. Each level follows the map, ChainBuilder and
    /// adapter-Func pattern.
    /// </summary>
    static void RegisterDbMigrationInterceptors(IRegistrationBuilder builder)
    {
        // MigrationRunner is registered only under its concrete type, so consumers must depend on
        // the class rather than an interface.
        builder.Register<MigrationRunner>().As<MigrationRunner>().Singleton();
        // InterceptorRunner is exposed only as ILifecycleHook, so it is reachable through that
        // hook interface and not by its own type.
        builder.Register<InterceptorRunner>().As<ILifecycleHook>().Singleton();
        builder.Register<InterceptorCollection>().As<IMigrationInterceptorProvider>().Singleton();
        builder.Register<ChainBuilder<IMigrationInterceptor, IScopedInvoker>>()
            .As<ICollectionBuilder<IMigrationInterceptor, IScopedInvoker>>().Singleton();
        builder.RegisterInstanceAs<Func<IMigrationInterceptor, IScopedInvoker>>(
            interceptor => new UpgradeInterceptorChain(interceptor));
        builder.Register<InterceptedUpgradeModule>().As<IUpgradeModuleLifecycle>().Singleton();
        builder.Register<InterceptorsMap>().As<IMigrationModuleInterceptorsMap>().Singleton();
        builder.Register<ChainBuilder<IMigrationModuleInterceptor, IUpgradeModuleRunner>>()
            .As<ICollectionBuilder<IMigrationModuleInterceptor, IUpgradeModuleRunner>>().Singleton();
        builder.RegisterInstanceAs<Func<IMigrationModuleInterceptor, IUpgradeModuleRunner>>(
            interceptor => new ModuleUpgradeInterceptorChain(interceptor));
    }

    static void RegisterCommandGatewayInterceptors(IRegistrationBuilder builder)
    {
        // The gateway gets only a registry and a pipeline, with no ChainBuilder or adapter Func
        // like the other pipelines.
        builder.Register<InterceptorRegistry>().As<ICommandGatewayInterceptorsMap>().Singleton();
        builder.Register<CommandInterceptorPipeline>().As<ICommandGatewayInterceptors>().Singleton();
    }

    static void RegisterCommandInterceptors(IRegistrationBuilder builder)
    {
        // ServiceNameInterceptor is added through the dedicated RegisterCommandInterceptor
        // extension rather than a plain Register call.
        builder.RegisterCommandInterceptor<ServiceNameInterceptor>();
    }

    /// <summary>
    /// Registers the services shared by all applications: configuration, messaging, queues, commands,
    /// interceptors, migrations, service discovery and distributed locking.
    /// </summary>
    public override void Configure(IRegistrationBuilder builder)
    {
        RegisterCommandContextServices(builder);
        RegisterCommandsServices(builder);
        // ContextConfiguration and CloudConfiguration each back two interfaces: the context type
        // is scoped (ICloudConfiguration, IContextConfiguration) and the cloud type is a singleton
        // (IFileConfiguration, IServiceConfiguration). The names cross over, so
        // ICloudConfiguration resolves to ContextConfiguration, not CloudConfiguration.
        builder.Register<ContextConfiguration>().As<ICloudConfiguration>().Scoped();
        builder.Register<CloudConfiguration>().As<IFileConfiguration>().Singleton();
        builder.Register<ContextConfiguration>().As<IContextConfiguration>().Scoped();
        builder.Register<CloudConfiguration>().As<IServiceConfiguration>().Singleton();
        // CloudConfiguration's loader; Grace builds it unregistered, Autofac needs it registered.
        builder.Register<ConfigurationLoader>().As<ConfigurationLoader>().Singleton();
        builder.Register<DefaultBellarenConfigurationBuilder>().As<IBellarenConfigurationBuilder>().Singleton();
        builder.Register<BellarenEnvironment>().As<IEnvironment>().Singleton();
        builder.Register<FileSystem>().As<IFile>().Singleton();
        builder.Register<ZipCompression>().As<ICompression>().Singleton();
        builder.Register<SystemEnvironment>().As<ISystemEnvironment>().Singleton();
        // The HTTP client factory is scoped, unlike most infrastructure here, so each scope gets
        // its own factory instance.
        builder.Register<ScopedHttpClientFactory>().As<IHttpClientFactory>().Scoped();
        builder.Register<SystemClock>().As<IClock>().Singleton();
        // RuntimeVersionProvider keeps its cached version in an instance field, so as a singleton
        // it reads configuration once; a scoped registration would reread it in every scope.
        builder.Register<RuntimeVersionProvider>().As<IRuntimeVersion>().Singleton();
        builder.Register<PagedDataQueryHelper>().As<PagedDataQueryHelper>().Singleton();
        // One singleton registration serves both IStartupService and the hosting IHostedService,
        // so the generic host also starts and stops it.
        builder.Register<StartupService>().As<IStartupService>().As<Microsoft.Extensions.Hosting.IHostedService>().Singleton();
        builder.Register<ObjectComparer>().As<IObjectComparer>().Singleton();
        // Both the event and command message handlers are registered under IMessageReceiverBase,
        // so consumers that take all registrations of that interface see both receivers.
        builder.Register<ContextEventMessageHandler>().As<IMessageReceiverBase>().Singleton();
        builder.Register<ContextCommandMessageHandler>().As<IMessageReceiverBase>().Singleton();
        builder.Register<EventDispatcher>().As<IEventDispatcher>().Scoped();
        builder.Register<EventHandlerMap>().As<IEventHandlerMap>().Singleton();
        builder.Register<MessagesStreamRouter>().As<IMessagesStream>().Singleton();
        builder.Register<EventGateway>().As<IEventGateway>().Scoped();
        // The queue gateway is ExternallyOwned with no lifetime set, so the container does not
        // dispose it. StartAsync starts this gateway and places it in the gateway registry.
        builder.Register<QueueMessageGateway>().As<IMessageGateway>().ExternallyOwned();
        builder.Register<QueueMessageSender>().As<IQueueMessageSender>().Scoped();
        builder.Register<MessageConfigurationMapper>().As<IMessageConfigurationMapper>().Singleton();
        builder.Register<MessageRoutingMapper>().As<IMessageRoutingMapper>().Singleton();
        builder.Register<QueueClientFactory>().As<IQueueClientFactory>().Singleton();
        builder.Register<AdditionalDataMessageProvider>().As<IAdditionalDataMessageProvider>().Scoped();
        builder.Register<MessageGatewayRegistry>().As<IMessageGatewayRegistry>().Singleton();
        // An existing object from ApplicationStartupModules.GetInstance is registered as an
        // instance, so every resolution of IStartupModules yields that same object.
        builder.RegisterInstanceAs<IStartupModules>((IStartupModules)ApplicationStartupModules.GetInstance());
        // Two formatters share IMessageFormatter, so consumers that take all registrations see
        // both the serializer-based and the JSON formatter.
        builder.Register<SerializerMessageFormatter>().As<IMessageFormatter>().Singleton();
        builder.Register<JsonMessageFormatter>().As<IMessageFormatter>().Singleton();
        builder.Register<FormatterResolver>().As<IMessageFormatterResolver>().Singleton();
        builder.Register<MessageFormatterFactory>().As<IMessageFormatterFactory>().Singleton();
        builder.Register<CacheServiceFactory>().As<ICacheServiceFactory>().Singleton();

        // Interceptor pipelines are registered after the messaging services and before
        // RegisterCommandInterceptors adds ServiceNameInterceptor.
        RegisterInterceptorsServices(builder);

        // No lifetime is specified for the exception formatter, so it takes whatever default
        // lifetime the container applies.
        builder.Register<DefaultExceptionResultFormatter>().As<IExceptionHttpResponseFormatter>();
        builder.Register<HttpClientErrorConverter>().As<IHttpErrorMapper>().Singleton();
        RegisterCommandInterceptors(builder);
        builder.Register<ActionsScopeHistory>().As<IActionsScopeHistory>().Scoped();
        builder.Register<ServiceNameResolver>().As<IServiceNameResolver>().Singleton();
        // One scoped registration answers both for the concrete
        // ContentTypeHttpChannelCommandFormatter and for DefaultCommandFormatter.
        builder.Register<ContentTypeHttpChannelCommandFormatter>().As<ContentTypeHttpChannelCommandFormatter>().As<DefaultCommandFormatter>().Scoped();
        builder.Register<CommandFormatterResolver>().As<ICommandFormatterResolver>().Scoped();
        builder.Register<CommandFormatterMap>().As<ICommandsFormatterMap>().Singleton();

        // Migration, service discovery and worker registrations (Redis connections and distributed
        // locking) close out the shared services.
        RegisterDbMigrationInterceptors(builder);
        RegisterServiceDiscoveryServices(builder);
        RegisterWorkerServices(builder);

        builder.Register<AssemblyProvider>().As<IAssemblyProvider>().Singleton();
        builder.Register<JsonDataSerializer>().As<IJsonDataSerializer>().Singleton();
    }

    static void RegisterServiceDiscoveryServices(IRegistrationBuilder builder)
    {
        builder.Register<ServiceDiscoveryProvider>().As<IServiceDiscovery>().Singleton();
        // The ServiceDiscovery object comes from a static GetInstance call, so the container hands
        // out that process-wide instance instead of constructing one.
        builder.RegisterInstanceAs<ServiceDiscovery>(ServiceDiscoveryInstance.GetInstance());
    }

    static void RegisterWorkerServices(IRegistrationBuilder builder)
    {
        // The Redis multiplexer cache and connector are singletons, while ConfiguredLockFactory
        // below is scoped.
        builder.Register<RedisMultiplexerCache>().As<IRedisMultiplexerFactory>().Singleton();
        builder.Register<RedisConnector>().As<IRedisConnector>().Singleton();
        builder.Register<ConfiguredLockFactory>().As<IDistributedLockFactory>().Scoped();
        // LockGroupValidator backs ICloudDataSourceProvider. ValidateConfigurationAsync resolves
        // that interface and calls ValidateOnStart, so this registration decides which data-source
        // validation runs at startup.
        builder.Register<LockGroupValidator>().As<ICloudDataSourceProvider>().Singleton();
        builder.Register<RedisDistributedSyncProvider>().As<IDistributedLockProvider>().Singleton();
        // The lock and semaphore are keyed registrations under the provider names that
        // ConfiguredLockFactory resolves them by, so they must be resolved by that key rather than
        // by interface alone.
        builder.Register<RedisDistributedLock>().As<IDistributedLock>(ProviderNameConstants.LockProviderNames.ProviderName);
        builder.Register<RedisDistributedSemaphore>().As<IDistributedSemaphore>(ProviderNameConstants.SemaphoreProviderNames.ProviderName);
    }

    /// <summary>
    /// Async registration: enlists the startup modules this module depends on.
    /// </summary>
    public override Task RegisterAsync(ISetupRoot setup)
    {
        // Enlists fifteen dependent modules in a fixed order. This method only adds them to setup
        // and completes synchronously.
        setup.AddStartupModule<RuntimeServicesModule>();
        setup.AddStartupModule<HandlerRegistrationStartup>();
        setup.AddStartupModule<CommandsStartupModule>();
        setup.AddStartupModule<MessagePipeStartupModule>();
        setup.AddStartupModule<ServiceDiscoveryModule>();
        setup.AddStartupModule<CommandGatewayStartupModule>();
        setup.AddStartupModule<CryptoStartupModule>();
        setup.AddStartupModule<BellarenDataModule>();
        setup.AddStartupModule<GraceContainerModule>();
        setup.AddStartupModule<LoggingStartup>();
        setup.AddStartupModule<QueueModule>();
        setup.AddStartupModule<MessagePackStartupModule>();
        setup.AddStartupModule<ConfigurationProvidersModule>();
        setup.AddStartupModule<ConfigureAppStartupOptionModule>();
        setup.AddStartupModule<MigrationStartupModule>();
        return Task.CompletedTask;
    }

    /// <summary>
    /// Async initialization: enlists the http client startup module.
    /// </summary>
    public override Task InitializeAsync(ISetupRoot setup)
    {
        // Only the HTTP client module is added in the initialization tier, apart from the modules
        // enlisted in RegisterAsync.
        setup.AddStartupModule<HttpClientStartupModule>();
        return Task.CompletedTask;
    }

    /// <summary>
    /// Declares the setup-tier startup modules.
    /// </summary>
    public override void Setup(ISetupRoot setup)
    {
        // The two validation modules are added synchronously, because this override returns void
        // rather than a Task.
        setup.AddStartupModule<MessageConfigurationValidationSetupModule>();
        setup.AddStartupModule<CommandsValidationSetupModule>();
    }

    /// <summary>
    /// Async startup: validates the message and data source configuration, starts the message gateway
    /// and loads the default service name.
    /// </summary>
    public override async Task StartAsync(IStartupContext startupContext)
    {
        // Validation is awaited before the gateway starts, so a failure surfacing from validation
        // stops StartAsync before any messaging begins.
        await ValidateConfigurationAsync(startupContext);
        InitializeMessaging(startupContext);
        // The default service name is read after messaging starts. If the setting is missing, the
        // null-conditional leaves defaultServiceName null.
        var serviceNameSetting = await startupContext.Container.Resolve<IFileConfiguration>().GetSetting(StringTable.GetString(31252));
        // defaultServiceName is reached through the type name, so it is static and this value is
        // shared by every ServiceNameResolver.
        ServiceNameResolver.defaultServiceName = serviceNameSetting?.GetValue();
    }

    async Task ValidateConfigurationAsync(IStartupContext startupContext)
    {
        // The mapper is resolved by IMessageConfigurationMapper and then cast to
        // IConfigurationStartupValidation; the cast throws InvalidCastException if the registered
        // implementation does not implement that interface.
        var messageConfigurationMapper = (IConfigurationStartupValidation)startupContext.Container.Resolve<IMessageConfigurationMapper>();
        await messageConfigurationMapper.ValidateOnStart();
        // Data-source validation runs only after message configuration validation has completed,
        // because each step is awaited in turn.
        var cloudDataSourceProvider = startupContext.Container.Resolve<ICloudDataSourceProvider>();
        await cloudDataSourceProvider.ValidateOnStart();
    }

    static void InitializeMessaging(IStartupContext startupContext)
    {
        var gateway = startupContext.Container.Resolve<IMessageGateway>();
        // The gateway is started before it is put into the registry, so a gateway looked up under
        // this name is already running.
        gateway.Start();
        startupContext.Container.Resolve<IMessageGatewayRegistry>().Register(StringTable.GetString(32391), gateway);
        // Resolving IMessagesStream here constructs the singleton MessagesStreamRouter at startup,
        // after the gateway is running, if it has not been built yet.
        startupContext.Container.Resolve<IMessagesStream>();
    }

    /// <inheritdoc/>
    public override void DisposeImpl()
    {
        // Disposal only calls LogManager.Reset.
        LogManager.Reset();
    }
}
