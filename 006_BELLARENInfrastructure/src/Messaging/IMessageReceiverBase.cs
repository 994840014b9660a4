using System.Threading.Tasks;

namespace BELLAREN.Infrastructure.Messaging
{
    /// <summary>
    /// Odbiorca wiadomości z kolejki.
    /// </summary>
    public interface IMessageReceiverBase
    {
        Task Receive(IMessageContext context);
    }
}
