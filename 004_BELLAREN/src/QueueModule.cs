using System.Threading.Tasks;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.Messaging.Ports;
using BELLAREN.Infrastructure.Utility;

/// <summary>
/// Queue support: the async primitives the persistent message queue needs, the RabbitMQ module
/// (which connects only when the "rabbitmq" configuration lists connections), and the named message
/// gateways that the queue channel and the event gateway take from the registry.
/// </summary>
internal class QueueModule : StartupModuleBase
{
    /// <summary>
    /// Names under which MessageQueueChannel ("infrastructure.messaging") and EventGateway ("Values",
    /// "Batch") look up their gateway.
    /// </summary>
    private static readonly string[] GatewayNames = { "infrastructure.messaging", "Values", "Batch" };

    public override string Name => nameof(QueueModule);

    public override Task RegisterAsync(ISetupRoot setup)
    {
        setup.AddStartupModule<RabbitmqStartupModule>();
        return Task.CompletedTask;
    }

    public override void Configure(IRegistrationBuilder builder)
    {
        builder.Register<AsyncFactory>().As<IAsyncFactory>().Singleton();
        builder.Register<QueueMessageGateway>().As<QueueMessageGateway>().ExternallyOwned();
    }

    /// <summary>
    /// One started QueueMessageGateway (persistent queue, then the broker) serves every name.
    /// </summary>
    public override Task StartAsync(IStartupContext context)
    {
        var gateway = context.Container.Resolve<QueueMessageGateway>();
        gateway.Start();
        var registry = context.Container.Resolve<IMessageGatewayRegistry>();
        foreach (var name in GatewayNames)
        {
            registry.Register(name, gateway);
        }

        return Task.CompletedTask;
    }
}
