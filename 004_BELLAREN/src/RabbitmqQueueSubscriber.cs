/*
 * Consumes messages from one RabbitMQ queue and passes each to a caller-supplied handler, wrapping
 * the call in a consumer span when tracing is enabled. Initialize opens a bus through the
 * connector and declares the queue, and Subscribe must come after it because it consumes from the
 * stored bus and queue. Dispose stops the consumer but leaves the bus alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using EasyNetQ;
using EasyNetQ.Topology;
using BELLAREN.Infrastructure.Logging;
using BELLAREN.Infrastructure.Queues;
using BELLAREN.Infrastructure.Tracing;

internal class RabbitmqQueueSubscriber : IQueueSubscriberClient, IDisposable
{
    private static readonly ILogger Log = LogManager.Get("BELLAREN.Queues.SubscriberClient.Internal");
    private static readonly ITracer Tracer = TraceManager.Get<RabbitmqQueueSubscriber>();

    private IAdvancedBus _bus;
    private Queue _queue;
    private IAsyncDisposable _consumer;
    private readonly IBusConnector _connectionFactory;

    public RabbitmqQueueSubscriber(
        IBusConnector connectionFactory
    )
    {
        _connectionFactory = connectionFactory;
    }


    public async Task Initialize(IQueueClientConfiguration configuration)
    {
        Log.Trace("Connecting to {queue} queue...", configuration.Configuration);

        var bus = await _connectionFactory.CreateConnection(configuration.Connection.Connection);
        _bus = bus;

        Log.Trace("Connected to {queue} queue", configuration.Configuration);

        // Declares the queue named by the configuration string and keeps the result for Subscribe.
        _queue = await bus.QueueDeclareAsync(configuration.Configuration);
    }

    public async Task Subscribe(Func<IQueueMessageContext, Task> onMessage)
    {
        Log.Trace("Subscribed to {queue}", _queue.Name);

        // The returned handle is kept so Dispose can stop consumption.
        _consumer = await _bus.ConsumeAsync(_queue, async (body, props, info) =>
        {
            if (Tracer.Enabled)
            {
                // StartSpan may return null; a using declaration over null does nothing, and the
                // null-conditional calls below skip the span too.
                using var span = StartSpan(props, info);

                try
                {
                    await onMessage(new RabbitmqMessageContext(body, props, info));
                }
                catch (Exception e)
                {
                    // The exception is recorded on the span and rethrown, so the consumer still
                    // sees the handler's failure.
                    span?.RecordException(e, true);
                    throw;
                }
                finally
                {
                    span?.End();
                }
            }
            else
            {
                await onMessage(new RabbitmqMessageContext(body, props, info));
            }
        });
    }

    private ISpan StartSpan(
        MessageProperties props,
        MessageReceivedInfo info)
    {
        // Reads the publisher's trace context from the message headers through
        // ExtractTraceContext; a null result leaves the span without a parent.
        var parentSpanContext = Tracer.ContextPropagator.Extract(props, ExtractTraceContext);
        var attributes = GetSpanAttributes(props, info);

        // The span is created as a root and is reparented only when both an extracted context and
        // a span exist.
        var span = Tracer.CreateRootSpan(
            TracingDefaults.Span.QueueMessage(info.Exchange, info.Queue),
            SpanKind.Consumer,
            attributes);

        if (parentSpanContext != null && span != null) span.SetParent(parentSpanContext);

        span?.Start();

        return span;
    }

    private static readonly Func<MessageProperties, string, IEnumerable<string>> ExtractTraceContext =
        (properties, header) =>
        {
            // The header key is the propagator's name passed through SetContextPropertyPrefix; a
            // string value is returned as is, a byte array is decoded as ASCII, and a missing key
            // or any other type gives an empty sequence.
            if (properties.Headers.TryGetValue(TracingDefaults.SetContextPropertyPrefix(header), out var value) )
            {
                if (value is string strValue) return new[] {strValue};
                if (value is byte[] byteValue) return new[] {Encoding.ASCII.GetString(byteValue)};
            }

            return Enumerable.Empty<string>();
        };

    private ISpanAttributes GetSpanAttributes(
        MessageProperties props,
        MessageReceivedInfo info)
    {
        var attributes = Tracer.SpanAttributesFactory.GetEmpty();

        attributes.SetAttribute(SemanticConventions.MessagingSystem, SemanticConventions.Rabbitmq);

        // Set attributes following https://github.com/open-telemetry/semantic-conventions/blob/master/specification/trace/semantic_conventions/messaging.md
        if (props.MessageIdPresent) attributes.SetAttribute(SemanticConventions.MessagingMessageId, props.MessageId);
        // Message and correlation ids are added only when their Present flags are set.
        if (props.CorrelationIdPresent) attributes.SetAttribute(SemanticConventions.MessagingConversationId, props.CorrelationId);

        attributes.SetAttribute(SemanticConventions.MessagingDestination, info.Queue);
        attributes.SetAttribute(SemanticConventions.MessagingDestinationKind, info.Exchange);
        attributes.SetAttribute(SemanticConventions.MessagingRabbitmqRoutingKey, info.RoutingKey);

        return attributes;
    }

    /// <summary>
    /// Blocks until the consumer's asynchronous disposal finishes, then drops both references.
    /// </summary>
    public void Dispose()
    {
        // EasyNetQ 8: the bus belongs to the BusRegistry; the consumer is what this subscriber owns.
        _consumer?.DisposeAsync().AsTask().GetAwaiter().GetResult();
        _consumer = null;
        _bus = null;
    }
}
