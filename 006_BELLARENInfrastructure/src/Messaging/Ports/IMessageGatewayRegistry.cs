namespace BELLAREN.Infrastructure.Messaging.Ports
{
    /// <summary>
    /// Rejestr nazwanych bramek wiadomości.
    /// </summary>
    public interface IMessageGatewayRegistry
    {
        IMessageGateway Get(string name);

        void Register(string name, IMessageGateway messageGateway);
    }
}
