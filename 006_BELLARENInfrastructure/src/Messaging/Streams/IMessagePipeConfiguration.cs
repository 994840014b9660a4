/*
 * Pipe settings by formatter, key and connection key, with an optional timeout.
 */
using System;

namespace BELLAREN.Infrastructure.Messaging.Streams
{
    public interface IMessagePipeConfiguration
    {
        string Formatter { get; }

        string Key { get; }

        string ConnectionKey { get; }

        TimeSpan? Timeout { get; }
    }
}
