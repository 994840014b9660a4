/*
 * Registers the RabbitMQ publisher, bus registry, configurator and message pipes with the
 * container, then at startup opens and configures one bus per connection entry read from the
 * rabbitmq configuration. BusRegistry is registered as a singleton under both its own type and
 * IBusConnector, so the publisher and subscriber can resolve it under either type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EasyNetQ;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Configuration;
using BELLAREN.Infrastructure.Extensions;
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.Rabbitmq;
using BELLAREN.Infrastructure.Queues;
using BELLAREN.Infrastructure.Messaging.Streams;
using Microsoft.Extensions.Configuration;

internal class RabbitmqStartupModule : BELLAREN.Infrastructure.StartupModuleBase
{
    public override string Name => "BELLAREN.Rabbitmq";

    /// <summary>
    /// Configuration file and section of the RabbitMQ connections (the same ones MessagesPipe reads).
    /// </summary>
    private const string ConnectionsConfigKey = "rabbitmq";
    private const string RabbitmqConectionsSectionKey = "RabbitmqQueueConnectionConfigurations";
    public override int? Order => 1;

    public override void Configure(IRegistrationBuilder builder)
    {
        builder.Register<RabbitmqQueuePublisher>()
            .As<RabbitmqQueuePublisher>()
            .ExternallyOwned();

        builder.Register<BusRegistry>()
            .As<BusRegistry>()
            .As<IBusConnector>()
            .Singleton();

        builder.Register<RabbitmqConfigurator>()
            .As<IRabbitmqConfigurator>();

        builder.Register<MessagesPipeFactory>()
            .As<IMessagesPipeFactory>()
            .Singleton();

        builder.Register<MessagesPipeFactory>()
            .As<MessagesPipeFactory>()
            .Singleton();

        builder.Register<MessagesPipe>()
            .As<IMessagesPipe>()
            .ExternallyOwned();

        builder.Register<MessagesPipe>()
            .As<MessagesPipe>()
            .ExternallyOwned();
    }

    public override Task StartAsync(IStartupContext context)
    {
        return ConfigureBusesAsync(context);
    }

    private async Task ConfigureBusesAsync(IStartupContext context)
    {
        // A missing section makes Get return null, and the null-conditional chain then yields
        // null, so no buses are configured; entries whose Configuration is blank are dropped.
        // Distinct compares by reference here, since the configuration class defines no equality
        // of its own.
        var connections = BellarenConfigurationBuilder.Build(ConnectionsConfigKey)
            .GetSection(RabbitmqConectionsSectionKey)
            ?.Get<IEnumerable<RabbitmqQueueConnectionConfiguration>>()
            ?.Where(_ => !string.IsNullOrWhiteSpace(_.Configuration))
            .Distinct()
            .ToList();

        if (null != connections && connections.Any())
        {
            var configurator = (IRabbitmqConfigurator)context.Container.Resolve(typeof(IRabbitmqConfigurator));

            // Connections are set up one after another, so a failure in CreateConnection or
            // ConfigureBus ends the loop and faults StartAsync, leaving later entries
            // unconfigured.
            foreach (var connection in connections)
            {
                // Each configured connection gets its bus from the registry (EasyNetQ 8 builds buses
                // only through a service provider, which the registry keeps).
                var bus = await context.Container.Resolve<IBusConnector>().CreateConnection(connection.Connection);
                // The entry's Configuration string goes to the configurator together with the bus
                // just opened; what it declares on that bus is decided there.
                await configurator.ConfigureBus(bus, connection.Configuration);
            }
        }
    }
}
