/*
 * Sets the response headers for a file result and leaves the body to the caller, which writes it
 * once this returns.
 */
using System.Threading.Tasks;
using BELLAREN.Infrastructure.Commands.Dto;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;
using Microsoft.Net.Http.Headers;

internal static class FileResultHelper
{
	public static Task WriteFileResultAsync(CommandFileBaseResult x, HttpContext context)
	{
		var response = context.Response;

		// A result with no content type falls back to the generic binary type.
		var contentType = x.ContentType ?? "application/octet-stream";
		response.ContentType = contentType;

		WriteHeadersAsync(x, context);

		return Task.CompletedTask;
	}

	private static void WriteHeadersAsync(CommandFileBaseResult x, HttpContext context)
	{
		// Without a usable file name no Content-Disposition header is sent, so the client decides
		// how to present the body.
		if (string.IsNullOrWhiteSpace(x.FileName))
		{
			return;
		}

		var header = new ContentDispositionHeaderValue(new StringSegment("attachment"));

		header.FileName = new StringSegment(x.FileName);

		context.Response.Headers.ContentDisposition = header.ToString();
	}
}
