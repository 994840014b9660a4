namespace BELLAREN.Infrastructure.Messaging.Streams
{
    /// <summary>
    /// Tworzy potok dla konfiguracji.
    /// </summary>
    public interface IMessagesPipeFactory
    {
        IMessagesPipe CreatePipe(IMessagePipeConfiguration config);
    }
}
