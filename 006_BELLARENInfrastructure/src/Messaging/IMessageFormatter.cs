using System;

namespace BELLAREN.Infrastructure.Messaging
{
    /// <summary>
    /// Serializator wiadomości transportowych i treści komend/zdarzeń.
    /// </summary>
    public interface IMessageFormatter
    {
        string Name { get; }

        string ContentType { get; }

        byte[] SerializeTransportMessage(IMessage target);

        IMessage DeserializeTransportMessage(byte[] content);

        ReadOnlySpan<byte> SerializeContextEventMessage(object target);

        object DeserializeContextEventMessage(ReadOnlySpan<byte> content, Type type);
    }
}
