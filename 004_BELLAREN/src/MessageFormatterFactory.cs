/*
 * Chooses a formatter for a message, a message type or a content type. The mapper supplies a
 * formatter name, and the resolver turns names or content types into formatter instances. A blank
 * name or content type falls back to the default formatter, which is resolved once in the
 * constructor.
 */
using System;
using BELLAREN.Infrastructure.Messaging;

class MessageFormatterFactory : IMessageFormatterFactory
{
	private readonly IMessageFormatterResolver _formatterFramework;
	private readonly IMessageConfigurationMapper _messageFormatterMapping;
	private IMessageFormatter _defaultMessageFormatter;

	public MessageFormatterFactory(IMessageFormatterResolver formatterFramework, IMessageConfigurationMapper messageFormatterMapping)
	{
		this._formatterFramework = formatterFramework;
		this._messageFormatterMapping = messageFormatterMapping;

		this.InitializeDefaultFormatter();
	}

	private void InitializeDefaultFormatter()
	{
		try
		{
			// The lookup ignores case in FormatterResolver, so "MessagePack" would also match. If
			// no formatter has this name, the factory cannot be constructed at all.
			this._defaultMessageFormatter = _formatterFramework.GetFormatter("Messagepack");
		}
		catch (System.NotSupportedException ex)
		{
			throw new InvalidOperationException("Default formatter is not registered.", ex);
		}
	}

	public IMessageFormatter GetFormatter(System.Type messageType)
	{
		var formatterType = _messageFormatterMapping.GetFormatterType(messageType);
		return ResolveFormatter(formatterType);
	}

	public IMessageFormatter GetFormatter(IMessage message)
	{
		var formatterType = _messageFormatterMapping.GetFormatterType(message);
		return ResolveFormatter(formatterType);
	}

	private IMessageFormatter ResolveFormatter(string formatterType)
	{
		// A null or whitespace name from the mapper means there is no explicit mapping. A
		// non-blank but unknown name still throws NotSupportedException from the resolver.
		if (string.IsNullOrWhiteSpace(formatterType))
		{
			return _defaultMessageFormatter;
		}

		return _formatterFramework.GetFormatter(formatterType);
	}

	public IMessageFormatter GetFormatter(string contentType)
	{
		// Works like ResolveFormatter but looks the value up by content type, for example the
		// ContentType header that QueueMessageSender sets.
		if (string.IsNullOrWhiteSpace(contentType))
		{
			return _defaultMessageFormatter;
		}

		return _formatterFramework.GetNamedFormatter(contentType);
	}
}
