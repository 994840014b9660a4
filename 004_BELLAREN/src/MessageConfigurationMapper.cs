using System;
using System.Linq;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.Configuration;
using BELLAREN.Infrastructure.Messaging;
using BELLAREN.Infrastructure.Rabbitmq;
using Microsoft.Extensions.Configuration;

/// <summary>
/// Message configuration from the "rabbitmq" file: messages use the default formatter (null name), and
/// are published with the first configured queue (RabbitmqQueuesConfigurations) as the client key.
/// </summary>
internal class MessageConfigurationMapper : IMessageConfigurationMapper, IConfigurationStartupValidation
{
    private readonly IBellarenConfigurationBuilder builder;

    public MessageConfigurationMapper(IBellarenConfigurationBuilder builder)
    {
        this.builder = builder;
    }

    public string GetFormatterType(Type messageType) => null;

    public string GetFormatterType(IMessage message) => null;

    public string GetMessagePublisherClientKey(IMessage message)
    {
        var queues = builder.Build("rabbitmq").GetSection("RabbitmqQueuesConfigurations").Get<RabbitmqQueueConfiguration[]>();
        var key = queues?.Select(x => x.Key).FirstOrDefault(x => !string.IsNullOrWhiteSpace(x));
        if (key == null)
        {
            throw new InvalidConfigurationException("Brak konfiguracji kolejki dla wiadomości " + message?.GetType().FullName);
        }

        return key;
    }

    /// <summary>
    /// Nothing is read at start: the queue configuration is needed only when a message is published.
    /// </summary>
    public Task ValidateOnStart() => Task.CompletedTask;
}

/// <summary>
/// Routing key of a message: the full name of its type.
/// </summary>
internal class MessageRoutingMapper : BELLAREN.Infrastructure.Messaging.Ports.IMessageRoutingMapper
{
    public string GetMessageRoutingKey(object message) => message?.GetType().FullName;
}

/// <summary>
/// No additional data is attached to outgoing messages.
/// </summary>
internal class AdditionalDataMessageProvider : IAdditionalDataMessageProvider
{
    public System.Collections.Generic.KeyValuePair<string, string>[] Get() => null;
}
