using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EasyNetQ;
using EasyNetQ.Topology;
using BELLAREN.Infrastructure.Logging;
using BELLAREN.Infrastructure.Queues;
using BELLAREN.Infrastructure.Messaging;
using BELLAREN.Infrastructure.Tracing;

/// <summary>
/// Publishes to a topic exchange. Initialize must complete before Send, because Send uses the bus
/// that Initialize sets.
/// </summary>
internal class RabbitmqQueuePublisher : IQueuePublisherClient
{
    private static readonly ILogger Log = LogManager.Get("BELLAREN.Queues.RabbitmqClient");

    private IAdvancedBus _advancedBus;
    /// <summary>
    /// Stays the default exchange until Initialize replaces it with the configured topic exchange.
    /// </summary>
    private Exchange _exchange = Exchange.Default;

    private readonly BusRegistry _connectionFactory;

    public RabbitmqQueuePublisher(
        BusRegistry connectionFactory
    )
    {
        _connectionFactory = connectionFactory;
    }

    public async Task Initialize(IQueueClientConfiguration configuration)
    {
        Log.Trace($"Connecting to {configuration} queue...", configuration.Connection.Connection);

        var advancedBus = await _connectionFactory
            .CreateConnection(configuration.Connection.Connection);
        _advancedBus = advancedBus;

        Log.Trace($"Connected to {configuration} queue", configuration.Connection.Connection);

        // Defining what exchange we need to send to.
        // Since publishing only sends message to exchange queue no queue creation needed since there is topic clause.
        _exchange = new Exchange(configuration.Configuration, ExchangeType.Topic);
    }

    public Task Send(string key, byte[] body, IReadOnlyDictionary<string, string> headers)
    {
        // Persistent delivery asks the broker to keep the message on disk when it lands in a
        // durable queue.
        string contentType = null;
        Dictionary<string, object> contextHeaders = null;

        if (headers != null)
        {
            // Only the content type and headers prefixed "x-context-" or with the trace context prefix
            // are forwarded; the prefix match is case-sensitive and other headers are dropped.
            if (headers.TryGetValue(MessageContextProperties.ContentType, out var correlationId)) contentType = correlationId;
            contextHeaders = headers.Where(_ => _.Key.StartsWith("x-context-") || _.Key.StartsWith(TracingDefaults.ContextPropertyPrefix)).ToDictionary(_ => _.Key, _ => (object)_.Value);
        }

        // EasyNetQ 8: MessageProperties has init-only members, so it is built in one initializer.
        var props = new MessageProperties
        {
            DeliveryMode = (byte) MessageDeliveryMode.Persistent,
            ContentType = contentType,
            Headers = contextHeaders
        };

        // With mandatory set to false, a message that matches no binding is dropped by the broker
        // without an error.
        return _advancedBus.PublishAsync(
            _exchange,
            key,
            false,
            props,
            body
        );
    }
}
