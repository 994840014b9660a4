using System;

namespace BELLAREN.Infrastructure.Messaging
{
    /// <summary>
    /// Konfiguracja wiadomości: nazwa serializatora i klucz klienta publikującego.
    /// </summary>
    public interface IMessageConfigurationMapper
    {
        string GetFormatterType(Type messageType);

        string GetFormatterType(IMessage message);

        string GetMessagePublisherClientKey(IMessage message);
    }
}
