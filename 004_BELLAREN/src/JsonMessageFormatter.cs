using System;
using System.Text.Json;
using BELLAREN.AppCommon.Messaging;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Messaging;

/// <summary>
/// Класс формата передачи данных в сообщениях в формате Json
/// </summary>
internal class JsonMessageFormatter : IMessageFormatter
{
    private readonly IClock _clock;

    public JsonMessageFormatter(IClock clock)
    {
        _clock = clock;
    }

    /// <summary>
    /// Имя формата
    /// </summary>
    public string Name => "json";

    /// <summary>
    /// Mime-тип формата
    /// </summary>
    public string ContentType => "application/json";

    /// <summary>
    /// Сериализация транспортного сообщения
    /// </summary>
    /// <param name="target">Транспортное сообщение</param>
    public byte[] SerializeTransportMessage(IMessage target)
    {
        // The message is serialized twice: first as a JSON string body using its runtime type,
        // then wrapped with type data and a timestamp in an outer envelope.
        var transferMessageData = new TransferMessageDto<string>(target)
        {
            Body = JsonSerializer.Serialize(target, target.GetType()),
            Timestamp = _clock.Now
        };

        return JsonSerializer.SerializeToUtf8Bytes(transferMessageData);
    }

    /// <summary>
    /// Десериализация транспортного сообщения
    /// </summary>
    /// <param name="content">Буфер, содержащий сериализованное транспортное сообщение</param>
    public IMessage DeserializeTransportMessage(byte[] content)
    {
        var transferMessageData = JsonSerializer.Deserialize<TransferMessageDto<string>>(content);
        // The type name comes from the envelope, so the receiving side must be able to load that
        // type.
        var messageType = Type.GetType(transferMessageData.FullType);
        // A known type that is not an IMessage gives null; an unknown type (null) falls through to
        // the deserialization below.
        if (messageType != null && !typeof(IMessage).IsAssignableFrom(messageType))
        {
            return null;
        }

        return JsonSerializer.Deserialize(transferMessageData.Body, messageType) as IMessage;
    }

    /// <summary>
    /// Сериализация доменного события
    /// </summary>
    /// <param name="target">Доменное событие</param>
    public ReadOnlySpan<byte> SerializeContextEventMessage(object target)
    {
        // Serializing with the runtime type keeps the properties of derived classes, which the
        // static object type would lose.
        return JsonSerializer.SerializeToUtf8Bytes(target, target.GetType());
    }

    /// <summary>
    /// Десериализация доменного события
    /// </summary>
    /// <param name="content">Буфер, содержащий сериализованное доменное событие</param>
    /// <param name="type">Доменное событие</param>
    public object DeserializeContextEventMessage(ReadOnlySpan<byte> content, Type type)
    {
        return JsonSerializer.Deserialize(content, type);
    }        
}
