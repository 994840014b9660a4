using System.Threading.Tasks;

namespace BELLAREN.Infrastructure.Messaging.Streams
{
    /// <summary>
    /// Strumień, do którego trafiają odebrane wiadomości.
    /// </summary>
    public interface IMessagesStream
    {
        Task Receive(IMessageContext messageContext);
    }
}
