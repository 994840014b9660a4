using System;
using BELLAREN.AppCommon.Messaging;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Messaging;

/// <summary>
/// Класс формата передачи данных в сообщениях в формате MessagePack
/// </summary>
internal class SerializerMessageFormatter : IMessageFormatter
{
    private readonly IDataSerializer _serializer;
    private readonly IClock _clock;

    /// <summary>
    /// Имя формата
    /// </summary>
    public string Name => "messagepack";

    /// <summary>
    /// Mime-тип формата
    /// </summary>
    public string ContentType => "application/x-messagepack";

    public SerializerMessageFormatter(IDataSerializer serializer, IClock clock)
    {
        _clock = clock;
        _serializer = serializer;
    }
    /// <summary>
    /// Десериализация транспортного сообщения
    /// </summary>
    /// <param name="blob">Буфер, содержащий сериализованное транспортное сообщение</param>
    public IMessage DeserializeTransportMessage(byte[] blob)
    {
        var transferMessageData = _serializer.Deserialize<TransferMessageDto<byte[]>>(blob);
        var messageType = Type.GetType(transferMessageData.FullType);
        // A known type that is not an IMessage gives null; an unknown type (null) falls through to
        // the deserialization below.
        if (messageType != null && !typeof(IMessage).IsAssignableFrom(messageType))
        {
            return null;
        }

        return _serializer.Deserialize(transferMessageData.Body, messageType) as IMessage;
    }

    /// <summary>
    /// Сериализация доменного события
    /// </summary>
    /// <param name="target">Доменное событие</param>
    public ReadOnlySpan<byte> SerializeContextEventMessage(object target)
    {
        return _serializer.Serialize(target);
    }

    /// <summary>
    /// Десериализация доменного события
    /// </summary>
    /// <param name="content">Буфер, содержащий сериализованное доменное событие</param>
    /// <param name="type">Доменное событие</param>
    public object DeserializeContextEventMessage(ReadOnlySpan<byte> content, Type type)
    {
        // The span is copied into an array because the serializer takes byte[].
        return _serializer.Deserialize(content.ToArray(), type);
    }

    /// <summary>
    /// Сериализация транспортного сообщения
    /// </summary>
    /// <param name="target">Транспортное сообщение</param>
    public byte[] SerializeTransportMessage(IMessage target)
    {
        // The inner body and the outer envelope both go through the same serializer.
        var transferMessageData = new TransferMessageDto<byte[]>(target)
        {
            Body = _serializer.Serialize(target),
            Timestamp = _clock.Now
        };
        return _serializer.Serialize(transferMessageData);
    }
}
