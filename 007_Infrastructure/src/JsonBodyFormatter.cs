/*
 * Reads a JSON request body as a command: the whole body is read as text and deserialized into the
 * requested type, an empty body yields a parameterless-constructed instance, and no properties are
 * contributed.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BELLAREN.Infrastructure;
using Microsoft.AspNetCore.Http;

internal class JsonBodyFormatter : IBodyReader {
    public string[] SupportedMimeTypes => new[] { "application/json" };

    public async Task<object?> ReadBodyAsync(Type commandType, HttpContext context) {
        // Disposing the reader also disposes the request body stream, so the body cannot be read
        // again after this method.
        using var reader = new System.IO.StreamReader(context.Request.Body);
        var body = await reader.ReadToEndAsync();

        if (body is null or "") {
            var emptyCommand = Activator.CreateInstance(commandType);

            return emptyCommand;
        }

        return _serializer.Deserialize(commandType, body);
    }

    private readonly IJsonDataSerializer _serializer;

    public JsonBodyFormatter(IJsonDataSerializer serializer) {
        _serializer = serializer;
    }

    public Dictionary<string, string> CollectHeaders(HttpContext context) {
        return new Dictionary<string, string>();
    }
}
