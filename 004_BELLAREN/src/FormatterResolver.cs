/*
 * Indexes the injected formatters twice, once by Name and once by ContentType, both ignoring case,
 * so a caller can find a formatter by either key. An unknown key throws NotSupportedException
 * instead of returning null.
 */
using BELLAREN.Infrastructure.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;

class FormatterResolver : IMessageFormatterResolver
{
	private readonly Dictionary<string, IMessageFormatter> _messageFormatterDictionary;
	private readonly Dictionary<string, IMessageFormatter> _contentFormatterDictionary;

	public FormatterResolver(IEnumerable<IMessageFormatter> messageFormatters)
	{
		// ToDictionary throws ArgumentException when two formatters share a Name that differs only
		// in case, so construction fails on duplicates.
		this._messageFormatterDictionary = messageFormatters.ToDictionary(
			x => x.Name,
			x => x,
			StringComparer.InvariantCultureIgnoreCase);

		// The same duplicate rule applies to ContentType, so each content type must belong to only
		// one formatter.
		this._contentFormatterDictionary = messageFormatters.ToDictionary(
			x => x.ContentType,
			x => x,
			StringComparer.InvariantCultureIgnoreCase);
	}

	public IMessageFormatter GetFormatter(string formatterName)
	{
		if (_messageFormatterDictionary.TryGetValue(formatterName, out var formatter))
		{
			return formatter;
		}

		throw new NotSupportedException("Not supported formatter - " + formatterName);
	}

	public IMessageFormatter GetNamedFormatter(string contentType)
	{
		if (_contentFormatterDictionary.TryGetValue(contentType, out var formatter))
		{
			return formatter;
		}

		throw new NotSupportedException("Not supported formatter type - " + contentType);
	}
}
