/*
 * Sends each message straight to the IQueueMessageSender, with no local queue in between, and
 * attaches the current trace context as headers when tracing is on. Start does nothing, so Send
 * works right after construction.
 */
namespace BELLAREN.AppCommon.Messaging
{
	using BELLAREN.Infrastructure.Messaging;
	using BELLAREN.Infrastructure.Messaging.Ports;
	using BELLAREN.Infrastructure.Tracing;
	using System;
	using System.Collections.Generic;
	using System.Threading.Tasks;

	public class DefaultMessageGateway : IMessageGateway
	{
		private static readonly ITracer tracer = TraceManager.Get<QueueMessageGateway>();
		/// <summary>
		/// Prefixes each key from the propagator through TracingDefaults.SetContextPropertyPrefix
		/// before storing it, so trace entries share one naming scheme in the header set.
		/// </summary>
		private static readonly Action<Dictionary<string, string>, string, string> DictionarySetter = (dict, k, v) => dict[TracingDefaults.SetContextPropertyPrefix(k)] = v;

		private readonly IQueueMessageSender queueMessageSender;

		public DefaultMessageGateway(IQueueMessageSender queueMessageSender)
		{
			this.queueMessageSender = queueMessageSender;
		}

		public void Start()
		{
		}

		public Task Send(IMessage message)
		{
			return queueMessageSender.ProcessMessage(message, GetTraceHeaders());
		}

		private IReadOnlyDictionary<string, string> GetTraceHeaders()
		{
			// Headers from OpenTelemetry
			if (!tracer.Enabled || tracer.CurrentSpan?.Context == null)
			{
				// Null means no trace headers, and QueueMessageSender then starts from an empty
				// dictionary.
				return null;
			}
			var extraHeaders = new Dictionary<string, string>();
			tracer.ContextPropagator.Inject(tracer.CurrentSpan.Context, extraHeaders, DictionarySetter);
			return extraHeaders;
		}
	}
}
