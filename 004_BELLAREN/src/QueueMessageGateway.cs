/*
 * Sends messages through a persistent local queue instead of publishing them directly. Send wraps
 * each message and its trace headers in a MessageEnvelope and enqueues it. Start builds the queue
 * and a QueueMessageConsumer that takes entries off it and passes them to the IQueueMessageSender.
 * Start must run before Send.
 */
using BELLAREN.AppCommon.Messaging;
using BELLAREN.AppCommon.Queues;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Messaging;
using BELLAREN.Infrastructure.Messaging.Ports;
using BELLAREN.Infrastructure.Queues;
using BELLAREN.Infrastructure.Tracing;
using BELLAREN.Infrastructure.Utility;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

class QueueMessageGateway : IMessageGateway
{
	private static readonly ITracer tracer = TraceManager.Get<QueueMessageGateway>();
	private IQueueConsumer<MessageEnvelope> queueConsumer;
	private PersistentQueue<MessageEnvelope> nhibernateQueue;

	private static readonly Action<Dictionary<string, string>, string, string> DictionarySetter = (dict, k, v) => dict[TracingDefaults.SetContextPropertyPrefix(k)] = v;
	private readonly IClock clock;

	private readonly IDataSerializer dataSerializer;

	private readonly IAsyncFactory asyncFactory;
	private readonly IQueueMessageSender queueMessageSender;

	public QueueMessageGateway(IAsyncFactory asyncFactory, IClock clock, IDataSerializer dataSerializer, IQueueMessageSender queueMessageSender)
	{
		this.queueMessageSender = queueMessageSender;
		this.asyncFactory = asyncFactory;
		this.dataSerializer = dataSerializer;
		this.clock = clock;
	}

	public Task Send(IMessage message)
	{
		// The queue exists only after Start, so Send throws until then.
		if (nhibernateQueue == null)
		{
			throw new InvalidOperationException("Messaging has not been initialized");
		}

		var wrappedMessage = GetWrappedMessage(message);
		return nhibernateQueue.EnqueueAsync(wrappedMessage);
	}

	private static MessageEnvelope GetWrappedMessage(IMessage message)
	{
		// Headers from OpenTelemetry
		if (tracer.Enabled && tracer.CurrentSpan?.Context != null)
		{
			// Headers are captured when Send is called, so the span active at enqueue time travels
			// with the message, not the span active when the consumer later processes it.
			var extraHeaders = new Dictionary<string, string>();
			tracer.ContextPropagator.Inject(tracer.CurrentSpan.Context, extraHeaders, DictionarySetter);
			return new MessageEnvelope(message, extraHeaders);
		}

		return new MessageEnvelope(message, null);
	}

	public void Start()
	{
		// These are the queue's retry and timeout settings: a one-minute retry limit, one retry
		// attempt, delays of 1, 3, 5 and 10, and a five-minute processing timeout.
		nhibernateQueue = new PersistentQueue<MessageEnvelope>(queue => queue
			.RetryLimit(TimeSpan.FromMinutes(1))
			.RetryAttempt(1)
			.RetryDelays(new int[] { 1, 3, 5, 10 })
			.ProcessingTimeout(TimeSpan.FromMinutes(5)),
			this.asyncFactory,
			this.dataSerializer,
			this.clock);

		this.queueConsumer = new QueueMessageConsumer(this.queueMessageSender);
		// The Task returned by AttachToQueue is not awaited, so Start returns while the consumer
		// is being attached.
		this.queueConsumer.AttachToQueue(nhibernateQueue);
	}
}
