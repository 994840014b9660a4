/*
 * Maps MIME types to body readers and answers lookups by Content-Type header. The constructor
 * first checks that no MIME type is claimed by two readers, then flattens each reader's
 * SupportedMimeTypes into a case-insensitive dictionary, so a bad registration fails at
 * construction rather than on a request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BELLAREN;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Configuration;
using Microsoft.Net.Http.Headers;

internal class MimeFormatterRegistry : INegotiatorFinder, IConfigurationStartupValidation {
    private readonly Dictionary<string, IBodyReader> _handlerByMimeTypes;

    public MimeFormatterRegistry(IList<IBodyReader> handlers) {
        // Runs before ToMimeTypeMapping because ToDictionary would otherwise throw on the first
        // duplicate without naming the readers involved.
        RequireUniqueMimeTypes(handlers);
        _handlerByMimeTypes = new Dictionary<string, IBodyReader>(ToMimeTypeMapping(handlers), StringComparer.OrdinalIgnoreCase);
    }

    public IBodyReader? FindNegotiator(string contentType) {
        // MediaTypeHeaderValue.Parse parses the header, so parameters are dropped:
        // "application/json; charset=utf-8" looks up "application/json". A malformed header makes
        // Parse throw.
        var mediaType = MediaTypeHeaderValue.Parse(contentType);
        var mimeType = mediaType.MediaType;

        if (mimeType.Value.IsEmpty()) {
            return null;
        }

        // The lookup ignores case, so "Application/JSON" finds the reader registered for
        // "application/json". A miss returns null, which HttpCommandBuilder turns into
        // NotSupportedException.
        if (!_handlerByMimeTypes.TryGetValue(mediaType.MediaType.Value!, out var handler)) {
            return null;
        }

        return handler;
    }

    private static Dictionary<string, IBodyReader> ToMimeTypeMapping(IEnumerable<IBodyReader> handlers) {
        return handlers
            .SelectMany(x => x.SupportedMimeTypes.Select(y => (mimeType: y, handler: x)))
            .ToDictionary(x => x.mimeType, x => x.handler);
    }

    private static void RequireUniqueMimeTypes(IList<IBodyReader> handlers) {
        var duplicates = handlers
            .SelectMany(y => y.SupportedMimeTypes.Select(z => (mimeType: z, handler: y)))
            .GroupBy(y => y.mimeType)
            .Where(y => y.Count() > 1)
            .ToList();

        if (duplicates.Count == 0) {
            return;
        }

        // The message lists every duplicated type with its readers, e.g. "Mime: application/json,
        // Formatters: A, B", one line per type.
        var message = "Detected more than one formatter for mime type." + Environment.NewLine;

        foreach (var group in duplicates) {
            message +=
                $"Mime: {group.Key}, Formatters: {string.Join(", ", group.Select(z => z.handler))}" + Environment.NewLine;
        }

        throw new ArgumentException(message);
    }

    /// <summary>
    /// There is nothing to check at startup because the uniqueness check already ran in the
    /// constructor.
    /// </summary>
    public Task ValidateOnStart() {
        return Task.CompletedTask;
    }
}
