/*
 * Connects a RabbitMQ queue subscription to the message stream. Initialize must run first: it
 * finds the pipe's queue and connection settings in the "rabbitmq" configuration and initializes
 * the subscriber client, blocking until that finishes. Start then subscribes. For each delivery it
 * picks a formatter by the message's content type, deserializes the body, wraps it in a
 * MessageContext and passes it to the stream under a timeout. Dispose only logs and clears the
 * configuration, so Key returns null afterwards.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.Configuration;
using BELLAREN.Infrastructure.Logging;
using BELLAREN.Infrastructure.Messaging;
using BELLAREN.Infrastructure.Messaging.Streams;
using BELLAREN.Infrastructure.Queues;
using BELLAREN.Infrastructure.Rabbitmq;
using Microsoft.Extensions.Configuration;


internal class MessagesPipe : IMessagesPipe, IDisposable
{
    private readonly IQueueSubscriberClient _subscriberClient;
    private readonly IMessagesStream _messagesStream;
    private readonly IMessageFormatterFactory _formatterFactory;
    private readonly IBellarenConfigurationBuilder _builder;
    /// <summary>
    /// Start uses this when the pipe configuration sets no Timeout.
    /// </summary>
    private readonly static TimeSpan _defaultTimeout = TimeSpan.FromMinutes(25);

    private IMessagePipeConfiguration _config;
    /// <summary>
    /// In this code the index appears only in log messages, next to the instance id.
    /// </summary>
    private int _index;
    private readonly string _instanceId;

    private static readonly ILogger log = LogManager.Get("BELLAREN.Data.Messaging.Rabbitmq.RabbitmqMessagesPipe");

    public MessagesPipe(IBusConnector busConnector, IMessagesStream messagesStream, IMessageFormatterFactory formatterFactory, IBellarenConfigurationBuilder builder)
    {
        _messagesStream = messagesStream;
        _formatterFactory = formatterFactory;
        _builder = builder;
        _subscriberClient = new RabbitmqQueueSubscriber(busConnector);
        // The "N" format gives 32 hex digits without hyphens, which lets log lines tell pipe
        // instances apart.
        _instanceId = Guid.NewGuid().ToString("N");
    }

    /// <summary>
    /// The public constructor runs first and builds a RabbitmqQueueSubscriber, and the client
    /// passed here then replaces it.
    /// </summary>
    internal MessagesPipe(IQueueSubscriberClient subscriberClient, IBusConnector busConnector, IMessagesStream messagesStream, IMessageFormatterFactory formatterFactory, IBellarenConfigurationBuilder builder)
        : this(busConnector, messagesStream, formatterFactory, builder)
    {
        _subscriberClient = subscriberClient;
    }

    public string Key => _config?.Key;

    internal string InstanceId => _instanceId;

    public void Initialize(IMessagePipeConfiguration config, int index)
    {
        log.Trace("Initializing Rabbitmq messages pipe {pipeKey}/{instanceId}/{index}.", config.Key, InstanceId, index);
        _config = config;
        _index = index;

        var configSection = _builder.Build("rabbitmq");
        var section = configSection.GetSection("RabbitmqQueuesConfigurations");
        var configuration = section.Get<RabbitmqQueueConfiguration[]>();

        // If there is no queue configurations section, the method returns without initializing the
        // client and without logging a warning.
        if (configuration != null)
        {
            // Keys match case-insensitively through ToUpper. Because both sides use null
            // propagation, an entry without a Key also matches a pipe without a ConnectionKey.
            var queueConfiguration = configuration.Where(x => x.Key?.ToUpper() == _config?.ConnectionKey?.ToUpper()).FirstOrDefault();
            if (queueConfiguration != null) 
            {
                var connectionSection = configSection.GetSection("RabbitmqQueueConnectionConfigurations");
                var connectionConfiguration = connectionSection.Get<RabbitmqQueueConnectionConfiguration[]>();
                if (connectionConfiguration?.Length > 0)
                {
                    foreach (var connection in connectionConfiguration) 
                    {
                        // Every connection entry has its Connection value resolved through
                        // ConfigFileHelper, not only the entry chosen below.
                        connection.Connection = ConfigFileHelper.ResolveBellarenSettingValue(connection.Connection);
                    }
                }

                // Picks the first connection whose Key equals the queue's ConnectionKey, ignoring
                // case. The result stays null when no connections are configured.
                queueConfiguration.Connection = connectionConfiguration?.Where(x => x.Key.ToUpper() == queueConfiguration.ConnectionKey.ToUpper()).FirstOrDefault();

                if (queueConfiguration?.Connection != null)
                {
                    log.Trace("Initializing Rabbitmq messages pipe {pipeKey}/Connection[{connection}]/{instanceId}/{index}.", _config.Key, queueConfiguration.ConnectionKey, InstanceId, _index);
                    // Wait makes Initialize block until the asynchronous client setup completes.
                    _subscriberClient.Initialize(queueConfiguration).Wait();
                }
                else 
                {
                    log.Warn("Cannot initialize Rabbitmq messages pipe {pipeKey}/Connection[{connection}]/{instanceId}/{index}.", _config.Key, queueConfiguration.ConnectionKey, InstanceId, _index);
                }
            }
            else 
            {
                log.Warn("Cannot initialize Rabbitmq messages pipe {pipeKey}/Queue[{connection}]/{instanceId}/{index}.", _config.Key, _config.ConnectionKey, InstanceId, _index);
            }
        }
    }

    public Task Start()
    {
        log.Trace("Starting/Subscribing Rabbitmq messages pipe {pipeKey}/{instanceId}/{index}.", _config.Key, InstanceId, _index);
        // For example, a pipe configured without a Timeout gives each message's stream handling up
        // to 25 minutes.
        var timeout = _config.Timeout ?? _defaultTimeout;

        return _subscriberClient.Subscribe(x => {

            // Each message names its own formatter by its content type, so one queue can carry
            // mixed encodings.
            var inputMessage = GetFormatter(x).DeserializeTransportMessage(x.Body);
            // Each delivery gets its own MessageContext, so GetValue reads the values of that
            // delivery only.
            return _messagesStream.Receive(new MessageContext(inputMessage, x)).WithTimeout(timeout);
        });
    }

    private IMessageFormatter GetFormatter(IQueueMessageContext messageContext)
    {
        // The delivery's content type value selects the formatter. What an absent value yields
        // depends on the factory.
        var formatterType = messageContext.GetValue(QueueAttributes.MessageContentType);
        return _formatterFactory.GetFormatter(formatterType);
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            log.Trace("Disposing Rabbitmq messages pipe {pipeKey}/{instanceId}/{index}.", _config?.Key, InstanceId, _index);
            _config = null;
        }
    }
}
