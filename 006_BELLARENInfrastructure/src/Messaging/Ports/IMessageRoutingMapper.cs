namespace BELLAREN.Infrastructure.Messaging.Ports
{
    /// <summary>
    /// Podaje klucz routingu wiadomości.
    /// </summary>
    public interface IMessageRoutingMapper
    {
        string GetMessageRoutingKey(object message);
    }
}
