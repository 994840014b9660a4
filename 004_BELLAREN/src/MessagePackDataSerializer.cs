/*
 * Converts objects to MessagePack bytes and back with one fixed option set. Deserialize expects
 * bytes written with these same options.
 */
using System;
using BELLAREN.Infrastructure;
using MessagePack;
using MessagePack.Resolvers;

/// <summary>
/// Represents a collection of useful serializers.
/// </summary>
class MessagePackDataSerializer : IDataSerializer
{
    private readonly MessagePackSerializerOptions _options;
    
    public MessagePackDataSerializer()
#pragma warning restore 1591
    {
        // NativeDateTimeResolver is consulted first so DateTime values keep their Kind.
        // ContractlessStandardResolver then handles types that have no MessagePack attributes.
        _options =
            MessagePackSerializerOptions.Standard.WithResolver(CompositeResolver.Create(NativeDateTimeResolver.Instance, ContractlessStandardResolver.Instance));
    }

    /// <summary>
    /// Serializes the message.
    /// </summary>
    public byte[] Serialize(object message)
    {
        // Passing default supplies no cancellation token, here and in both Deserialize overloads.
        return MessagePackSerializer.Serialize(message, _options, default);

    }

    public T Deserialize<T>(byte[] bytes)
    {
        return MessagePackSerializer.Deserialize<T>(bytes, _options, default);
    }

    public object Deserialize(byte[] bytes, Type targetType)
    {
        return MessagePackSerializer.Deserialize(targetType, bytes, _options, default);
    }
}
