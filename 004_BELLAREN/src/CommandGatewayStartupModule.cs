/*
 * Wires the command gateway into the container. Configure registers the gateway, the name and
 * channel resolvers, the channel manager, the three channel kinds and the exception serializers.
 * StartAsync then fills the channel map, which records the channel that handles each descriptor
 * type. Per-scope parts are scoped, while the caches, resolvers and the map are singletons.
 */
using BELLAREN.Core.CommandGateway.ExceptionSerializers;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.CommandGateway;
using BELLAREN.Infrastructure.CommandGateway.ChannelResolvers;
using BELLAREN.Infrastructure.CommandGateway.ExceptionSerializers;
using BELLAREN.Infrastructure.CommandGateway.ServiceChannels;
using BELLAREN.Infrastructure.IoC;
using System.Threading.Tasks;

internal class CommandGatewayStartupModule : StartupModuleBase
{
    public override string Name => "Application.Core.Commands";

    public override void Configure(IRegistrationBuilder builder)
    {
        // Scoped, so each container scope gets its own gateway.
        builder.Register<CommandGateway>().As<ICommandGateway>().Scoped();
        builder.Register<CommandServiceNameResolver>().As<ICommandServiceNameResolver>().Singleton();

        // Registered under its own class rather than an interface, so consumers ask for
        // ChannelDescriptorCache directly and all of them share one instance.
        builder.Register<ChannelDescriptorCache>().As<ChannelDescriptorCache>().Singleton();

        builder.Register<ChannelAttributeReader>().As<IChannelAttributeReader>().Singleton();
        builder.Register<ChannelResolver>().As<IChannelResolver>().Singleton();

        builder.Register<ServiceChannelManager>().As<IServiceChannelManager>().Scoped();

        builder.Register<HttpCommandChannel>().As<IServiceChannel>().Scoped();
        builder.Register<DirectCommandChannel>().As<IServiceChannel>().Scoped();
        builder.Register<MessageQueueChannel>().As<IQueueServiceChannel>().Scoped();

        // A singleton, so the entries added in StartAsync stay in the one map that every later
        // resolve returns.
        builder.Register<ServiceChannelMap>().As<IServiceChannelMap>().Singleton();

        builder.Register<ExceptionSerializerFactory>().As<IExceptionSerializerFactory>().Singleton();
        builder.Register<GeneralJsonExceptionSerializer>().As<IExceptionSerializer>().Singleton();
    }

    /// <summary>
    /// Runs after Configure, once the container can resolve the map. Mapping: Queue to
    /// MessageQueueChannel, Http to HttpCommandChannel, LocalService to DirectCommandChannel.
    /// </summary>
    public override Task StartAsync(IStartupContext context)
    {
        // Each Resolve returns the same singleton map, so the three calls add to one instance.
        context.Container.Resolve<IServiceChannelMap>().RegisterServiceChannel<MessageQueueChannel>(ChannelDescriptorType.Queue);
        context.Container.Resolve<IServiceChannelMap>().RegisterServiceChannel<HttpCommandChannel>(ChannelDescriptorType.Http);
        context.Container.Resolve<IServiceChannelMap>().RegisterServiceChannel<DirectCommandChannel>(ChannelDescriptorType.LocalService);

        return Task.CompletedTask;
    }
}
