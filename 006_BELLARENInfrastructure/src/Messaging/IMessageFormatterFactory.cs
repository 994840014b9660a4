using System;

namespace BELLAREN.Infrastructure.Messaging
{
    /// <summary>
    /// Wybiera serializator wiadomości po typie, po wiadomości albo po typie treści.
    /// </summary>
    public interface IMessageFormatterFactory
    {
        IMessageFormatter GetFormatter(Type messageType);

        IMessageFormatter GetFormatter(IMessage message);

        IMessageFormatter GetFormatter(string contentType);
    }
}
