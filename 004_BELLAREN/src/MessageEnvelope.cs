using System.Collections.Generic;
using BELLAREN.Infrastructure.Messaging;

/// <summary>
/// 定义消息。
/// </summary>
class MessageEnvelope
{
    private readonly IMessage _message;
    /// <summary>
    /// The dictionary is kept by reference, so later changes by the caller are visible through
    /// Headers.
    /// </summary>
    private readonly IReadOnlyDictionary<string, string> _properties;

    /// <summary>
    /// 构造函数。
    /// </summary>
    public MessageEnvelope(IMessage message, Dictionary<string, string> properties)
    {
        _message = message;
        // A null dictionary is stored as is, and Headers then returns null.
        _properties = properties;
    }

    /// <summary>
    /// Gets the message.
    /// </summary>
    public IMessage Message => _message;

    /// <summary>
    /// Gets the message headers.
    /// </summary>
    public IReadOnlyDictionary<string, string> Headers => _properties;
}
