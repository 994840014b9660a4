/*
 * Wraps one delivered RabbitMQ message so queue handlers can read its body and a few delivery
 * details without touching EasyNetQ types.
 */
using System;
using EasyNetQ;
using BELLAREN.Infrastructure.Queues;

internal class RabbitmqMessageContext : IQueueMessageContext
{
    private readonly ReadOnlyMemory<byte> _body;
    private readonly MessageProperties _props;
    private readonly MessageReceivedInfo _info;

    public RabbitmqMessageContext(
        ReadOnlyMemory<byte> body,
        MessageProperties props,
        MessageReceivedInfo info
    )
    {
        _body = body;
        _props = props;
        _info = info;
    }

    /// <summary>
    /// ToArray copies the body into a new array on each read, so changes to the returned array
    /// never reach the stored body.
    /// </summary>
    public byte[] Body => _body.ToArray();

    public string GetValue(string name)
    {
        // Any name not listed, null included, falls to the discard and yields null.
        return name switch
        {
            QueueAttributes.ExchangeName      => _info.Exchange,
            QueueAttributes.QueueName         => _info.Queue,
            QueueAttributes.RoutingKey        => _info.RoutingKey,
            QueueAttributes.ConsumerTag       => _info.ConsumerTag,
            QueueAttributes.MessageContentType => _props.ContentType,
            _                                 => null
        };
    }
}
