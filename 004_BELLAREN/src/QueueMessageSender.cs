/*
 * Performs the publish step that both gateways share. It gets a publisher client from the mapper's
 * key, serializes the message with the formatter the factory picks, and sends the bytes on the
 * message's Route. The caller's headers go along with the formatter's content type.
 */
using BELLAREN.AppCommon.Messaging;
using BELLAREN.Infrastructure.Messaging;
using BELLAREN.Infrastructure.Queues;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

class QueueMessageSender : IQueueMessageSender
{
	private readonly IQueueClientFactory queueClientFactory;
	private readonly IMessageConfigurationMapper messageFormatterMapping;
	private readonly IMessageFormatterFactory messageFormatterFactory;

	public QueueMessageSender(
		IQueueClientFactory queueClientFactory, 
		IMessageConfigurationMapper messageFormatterMapping, 
		IMessageFormatterFactory messageFormatterFactory)
	{
		this.queueClientFactory = queueClientFactory;
		this.messageFormatterMapping = messageFormatterMapping;
		this.messageFormatterFactory = messageFormatterFactory;
	}

	public async Task ProcessMessage(IMessage message, IReadOnlyDictionary<string, string> extraHeaders)
	{
		var publisherClientKey = this.messageFormatterMapping.GetMessagePublisherClientKey(message);
		var publisher = await queueClientFactory.GetPublisherClient(publisherClientKey);

		var formatter = messageFormatterFactory.GetFormatter(message);
		var data = SerializeMessage(message, formatter);

		// Copying the headers leaves the caller's read-only dictionary untouched, and null headers
		// become an empty set.
		var headers = extraHeaders != null ? new Dictionary<string, string>(extraHeaders) : new Dictionary<string, string>();
		// This is set after the copy, so it overrides any ContentType entry already in the
		// incoming headers.
		headers["ContentType"] = formatter.ContentType;

		await publisher.Send(message.Route, data, headers);
	}

	private byte[] SerializeMessage(IMessage message, IMessageFormatter messageFormatter)
	{
		// The formatter serializes the whole message itself, so the bytes sent depend only on
		// which formatter was chosen.
		var serializedTransportMessage = messageFormatter.SerializeTransportMessage(message);
		return serializedTransportMessage;
	}
}
