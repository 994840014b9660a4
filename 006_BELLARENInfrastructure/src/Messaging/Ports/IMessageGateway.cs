using System.Threading.Tasks;

namespace BELLAREN.Infrastructure.Messaging.Ports
{
    /// <summary>
    /// Bramka wysyłania wiadomości.
    /// </summary>
    public interface IMessageGateway
    {
        void Start();

        Task Send(IMessage message);
    }
}
