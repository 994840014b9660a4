/*
 * Message gateway that sends nothing: Start does nothing and Send returns a completed task at
 * once.
 */
using BELLAREN.Infrastructure.Messaging;
using BELLAREN.Infrastructure.Messaging.Ports;

namespace BellarenTestRole
{
    internal class FakeMessageGateway : IMessageGateway
    {
        public void Start()
        {
            // do nothing
        }

        public Task Send(IMessage message)
        {
            return Task.CompletedTask;
        }
    }
}
