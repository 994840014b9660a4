/*
 * Processes a message together with read-only string properties, returning a task the caller
 * awaits.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.Messaging;

namespace BELLAREN.AppCommon.Messaging;

public interface IQueueMessageSender
{
    Task ProcessMessage(
        IMessage message,
        IReadOnlyDictionary<string, string> properties
    );
}
