/*
 * Serializes a result to JSON text and writes it as the response body for the application/json
 * media type.
 */
using System.Threading.Tasks;
using BELLAREN.Infrastructure;
using Microsoft.AspNetCore.Http;

internal class JsonMediaTypeWriter : IDeserializer, IMimeWriter
{
	private readonly IJsonDataSerializer serializer;

	public JsonMediaTypeWriter(IJsonDataSerializer serializer)
	{
		this.serializer = serializer;
	}

	/// <inheritdoc />
	public string[] SupportedMimeTypes
	{
		get
		{
			return new[] { "application/json" };
		}
	}

	/// <inheritdoc />
	public Task WriteAsync(object result, HttpContext context)
	{
		// A null result gets an empty body, and no content type is set for it.
		if (result == null)
		{
			return context.Response.WriteAsync(string.Empty);
		}

		var json = this.serializer.Serialize(result);
		context.Response.ContentType = "application/json; charset=utf-8";

		return context.Response.WriteAsync(json);
	}
}
