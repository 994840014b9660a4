/*
 * Pairs a deserialized message with the queue delivery it came from, so handlers can still look up
 * transport-level values by key.
 */
using BELLAREN.Infrastructure.Messaging;
using BELLAREN.Infrastructure.Queues;

class MessageContext : IMessageContext
{
    private readonly IMessage _message;
    private readonly IQueueMessageContext _queueContext;

    public MessageContext(IMessage message, IQueueMessageContext queueContext)
    {
        _message = message;
        _queueContext = queueContext;
    }

    public IMessage Message => _message;
    
    /// <summary>
    /// Returns null when no queue context was given.
    /// </summary>
    public string GetValue(string key) => _queueContext?.GetValue(key);
}
