/*
 * Message metadata: subject, route, ids and transaction id; UzytkownikId is the only member that
 * can be set.
 */
namespace BELLAREN.Infrastructure.Messaging
{
    public interface IMessage
    {
        string Subject { get; }

        string Route { get; }

        string PodmiotId { get; }

        string UzytkownikId { get; set; }

        string CommandId { get; }

        string TransactionId { get; }
    }
}
