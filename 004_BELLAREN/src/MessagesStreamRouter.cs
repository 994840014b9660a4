/*
 * Routes each message to the receivers registered for its exact runtime type. The constructor
 * groups the injected receivers by a type taken from each receiver's class, keeping injection
 * order within a group. Receive then awaits the receivers of the message's type one by one. A
 * message of a type with no group, including a subclass of a handled type, is ignored.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.Messaging;
using BELLAREN.Infrastructure.Messaging.Streams;

internal class MessagesStreamRouter : IMessagesStream
{
    #region private fields
    private Dictionary<Type, List<IMessageReceiverBase>> _receivers = new Dictionary<Type, List<IMessageReceiverBase>>();
    #endregion

    #region Конструктор
    public MessagesStreamRouter(IEnumerable<IMessageReceiverBase> handlers)
    {
        foreach (var handler in handlers)
        {
            if (typeof(IMessageReceiverBase).IsAssignableFrom(handler.GetType()))
            {
                // The key is the first generic argument of the handler's direct base class, so
                // that base class must be generic.
                Type[] genericTypes = handler.GetType().BaseType.GetGenericArguments();
                if (!_receivers.ContainsKey(genericTypes[0]))
                    _receivers[genericTypes[0]] = new List<IMessageReceiverBase>();
                _receivers[genericTypes[0]].Add(handler);
            }
        }
    }
    #endregion

    /// <summary>
    /// Передача сообщения по всем известным обработчикам
    /// </summary>
    /// <param name="messageContext"></param>
    /// <returns></returns>
    public async Task Receive(IMessageContext messageContext)
    {
        Type messageType = messageContext.Message.GetType();
        if (_receivers.ContainsKey(messageType))
        {
            foreach (var item in this._receivers[messageType])
            {
                await item.Receive(messageContext);
            }
        }
    }
}
