/*
 * Sends an in-memory file result: first the headers from the shared helper, then its byte contents
 * straight into the response body pipe.
 */
using System.Threading.Tasks;
using BELLAREN.Infrastructure.Commands.Dto;
using Microsoft.AspNetCore.Http;

internal class FileResultWriter : IResultWriter
{
	/// <inheritdoc />
	public System.Type ResultType
	{
		get
		{
			return typeof(CommandFileResult);
		}
	}

	/// <inheritdoc />
	public async Task WriteResultAsync(object result, HttpContext context)
	{
		if (result is not CommandFileResult commandFileResult)
		{
			throw new System.ArgumentException("Expected type of CommandFileResult.", nameof(result));
		}

		// Headers have to be set before the body is written, because they go out as soon as the
		// body starts.
		await FileResultHelper.WriteFileResultAsync(commandFileResult, context);

		var pipeWriter = context.Response.BodyWriter;

		var flushResult = await pipeWriter.WriteAsync(commandFileResult.FileContents);
	}
}
