/*
 * A plain settings holder for a message pipe: formatter, factory, keys, a replica count and an
 * optional timeout, with no logic of its own.
 */
using BELLAREN.Infrastructure.Messaging.Streams;
using System;

namespace BELLAREN.AppCommon.Messaging.Streams
{
	public class MessagePipeConfiguration : IMessagePipeConfiguration
	{
		public string Formatter { get; set; }
		public string Factory { get; set; }
		public string Key { get; set; }
		public string ConnectionKey { get; set; }
		public int Replicas { get; set; }
		public TimeSpan? Timeout { get; set; }
	}
}
