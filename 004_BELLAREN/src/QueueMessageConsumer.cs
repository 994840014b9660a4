using BELLAREN.AppCommon.Messaging;
using BELLAREN.AppCommon.Queues;
using BELLAREN.Infrastructure.Queues;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Drains a local queue of envelopes. Each entry's message and headers go to the
/// IQueueMessageSender, and the entry is completed only after that send finishes.
/// </summary>
class QueueMessageConsumer : IQueueConsumer<MessageEnvelope>
{
	private readonly IQueueMessageSender _queueMessageSender;

	public QueueMessageConsumer(IQueueMessageSender queueMessageSender) 
	{
		this._queueMessageSender = queueMessageSender;
	}

	public Task AttachToQueue(IQueue<MessageEnvelope> queue) 
	{
		return queue.StartWorkingAsync(ProcessMessage, false, default(CancellationToken));
	}

	private async Task ProcessMessage(IQueueEntry<MessageEnvelope> msg, CancellationToken ct)
	{
		await this._queueMessageSender.ProcessMessage(msg.Value.Message, msg.Value.Headers);
		// If ProcessMessage throws, this line is never reached and the exception goes back to the
		// queue, so the entry is not marked complete.
		await msg.CompleteAsync();
	}
}
