/*
 * Picks a response writer from an Accept header. Writers are indexed case-insensitively by every
 * media type they declare, and duplicate declarations are rejected at construction. Header entries
 * are tried from highest priority down until one is the all-types wildcard, which picks the
 * default writer, or one names a registered type. When nothing fits, the result is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.Configuration;
using Microsoft.Extensions.Primitives;
using Microsoft.Net.Http.Headers;

internal class MediaTypeWriterSelector : IFormatResolver, IConfigurationStartupValidation
{
	private const double DefaultQuality = 1;
	private readonly IDeserializer defaultWriter;
	private readonly Dictionary<string, IMimeWriter> writersByMimeType;

	public MediaTypeWriterSelector(
		IList<IMimeWriter> writers,
		IDeserializer defaultWriter)
	{
		// Runs before the dictionary is built, so duplicates give a message naming each media type
		// and its writers instead of a bare ToDictionary error.
		ValidateDuplicates(writers);

		this.defaultWriter = defaultWriter;
		this.writersByMimeType = new Dictionary<string, IMimeWriter>(CreateWritersByMimeType(writers), StringComparer.OrdinalIgnoreCase);
	}

	/// <inheritdoc />
	public IMimeWriter ResolveWriter(StringValues headerValue)
	{
		if (headerValue.Count == 0)
		{
			return this.defaultWriter;
		}

		var mediaTypeHeaderValues = ConvertToMediaTypeHeaderValuesByPriority(headerValue);

		foreach (var mediaTypeHeaderValue in mediaTypeHeaderValues)
		{
			var isAnyMimeType = mediaTypeHeaderValue.MatchesAllTypes;

			if (isAnyMimeType)
			{
				return this.defaultWriter;
			}

			// Entries whose media type parsed as blank are skipped.
			if (string.IsNullOrWhiteSpace(mediaTypeHeaderValue.MediaType.ToString()))
			{
				continue;
			}

			if (this.writersByMimeType.TryGetValue(mediaTypeHeaderValue.MediaType.ToString(), out var writer))
			{
				return writer;
			}
		}

		return null;
	}

	/// <inheritdoc />
	public Task ValidateOnStart()
	{
		return Task.CompletedTask;
	}

	private static List<MediaTypeHeaderValue> ConvertToMediaTypeHeaderValuesByPriority(StringValues x)
	{
		return MediaTypeHeaderValue
			.ParseList(x)
			.OrderByDescending(x => x.Quality ?? DefaultQuality)
			.ThenByDescending(x => GetMatchOrder(x))
			.ToList();
	}

	private static int GetMatchOrder(MediaTypeHeaderValue x)
	{
		return x switch
		{
			null => int.MaxValue,
			{ MatchesAllTypes: true } => int.MinValue,
			{ MatchesAllSubTypes: true } => 1,
			{ MatchesAllSubTypesWithoutSuffix: true } => 0,
			_ => int.MaxValue,
		};
	}

	private static Dictionary<string, IMimeWriter> CreateWritersByMimeType(IEnumerable<IMimeWriter> x)
	{
		return x.SelectMany(x => x.SupportedMimeTypes.Select(y => (MimeType: y, Writer: x))).ToDictionary(x => x.MimeType, x => x.Writer);
	}

	private static void ValidateDuplicates(IList<IMimeWriter> x)
	{
		var duplicatesByMimeType = x.SelectMany(x => x.SupportedMimeTypes.Select(y => (MimeType: y, Writer: x))).GroupBy(x => x.MimeType).Where(x => x.Count() > 1).ToList();

		if (duplicatesByMimeType.Count == 0)
		{
			return;
		}

		var errorMessage = "Detected more than one media writer for mime type." + Environment.NewLine;

		foreach (var duplicate in duplicatesByMimeType)
		{
			errorMessage += $"MimeType: {duplicate.Key}, Writers: {string.Join(", ", duplicate.Select(x => x.Writer))}" + Environment.NewLine;
		}

		throw new InvalidConfigurationException(errorMessage);
	}
}
