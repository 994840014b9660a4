using BELLAREN.Infrastructure.Messaging;

internal interface IMessageFormatterResolver
{
    IMessageFormatter GetFormatter(string key);

    IMessageFormatter GetNamedFormatter(string name);
}
