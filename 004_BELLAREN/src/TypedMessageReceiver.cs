using System.Threading.Tasks;
using BELLAREN.Infrastructure.Messaging;

/// <summary>
/// Define the application event receiver base class.
/// </summary>
abstract class TypedMessageReceiver<T> : IMessageReceiverBase where T : IMessage
{
    /// <summary>
    /// 接收消息。
    /// </summary>
    public Task Receive(IMessageContext context)
    {
        // A null message casts to null and is skipped. A message of another type throws an
        // InvalidCastException instead of being ignored.
        var @event = (T)(object)context.Message;
        // For a value-type T the cast result is never null, so this check only filters out
        // reference types.
        if (@event != null)
        {
            return HandleMessage(@event, context);
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// 接收消息。
    /// </summary>
    protected abstract Task HandleMessage(T message, IMessageContext context);
}
