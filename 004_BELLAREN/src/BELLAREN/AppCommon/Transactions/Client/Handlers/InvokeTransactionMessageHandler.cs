/*
 * Replays a logged message. The handler resolves the stored type name, deserializes the stored
 * body into that type and sends the result through one message gateway, which it fetches from the
 * registry when it is constructed.
 */
using BELLAREN.AppCommon.Transactions.Client.Commands;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.Exceptions;
using BELLAREN.Infrastructure.Messaging;
using BELLAREN.Infrastructure.Messaging.Ports;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BELLAREN.AppCommon.Transactions.Client.Handlers
{
    public class InvokeTransactionMessageHandler : CommandHandler<InvokeTransactionMessageCommand>
    {
        private readonly IDataSerializer _dataSerializer;
        private readonly IMessageGateway _messageGateway;

        public InvokeTransactionMessageHandler(IDataSerializer dataSerializer, IMessageGatewayRegistry messageGatewayRegistry)
        {
            _dataSerializer = dataSerializer;
            // The gateway is looked up once per handler instance by a fixed key, and every message
            // this instance sends goes through it.
            _messageGateway = messageGatewayRegistry.Get(commands.HeartbeatMessageGateway);
        }

        public override async Task<object> InvokeAsync(InvokeTransactionMessageCommand input, Dictionary<string, string> properties)
        {
            var messageType = Type.GetType(input.Message.FullType);

            // An unknown type name or a type that does not implement IMessage raises the same
            // BusinessException as a null deserialization result below, so both failures look
            // alike to callers.
            if (messageType == null || !typeof(IMessage).IsAssignableFrom(messageType))
            {
                throw new BusinessException(log.MessageDispatchFailed, (string)null);
            }

            var message = (IMessage)_dataSerializer.Deserialize(input.Message.Body, messageType);

            if (message == null)
            {
                throw new BusinessException(log.MessageDispatchFailed, (string)null);
            }

            await _messageGateway.Send(message);

            // The handler has no result beyond the send, so it returns null.
            return null;
        }
    }
}
