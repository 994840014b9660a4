using System.IO.Pipelines;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.Commands.Dto;
using Microsoft.AspNetCore.Http;

internal class FileStreamResultWriter : IResultWriter
{
	private const string FileStreamMustStartFromTheBeginning = "Cannot read the file because the stream does not start from the beginning and does not support seeking.";

	/// <inheritdoc />
	public System.Type ResultType
	{
		get
		{
			return typeof(CommandFileStreamResult);
		}
	}

	private static void Verify(CommandFileStreamResult x)
	{
		// A stream already at position 0 is used as it is, even when it cannot seek.
		if (x.FileStream.Position == 0)
		{
			return;
		}

		// A stream that has moved on and cannot seek would send a truncated file, so it is
		// rejected.
		if (x.FileStream.CanSeek == false)
		{
			throw new System.InvalidOperationException(FileStreamMustStartFromTheBeginning);
		}

		// Always starts from the beginning.
		x.FileStream.Seek(0, System.IO.SeekOrigin.Begin);
	}

	/// <inheritdoc />
	public async Task WriteResultAsync(object result, HttpContext context)
	{
		if (result is not CommandFileStreamResult commandFileStreamResult)
		{
			throw new System.ArgumentException("Expected type of CommandFileStreamResult.", nameof(result));
		}

		Verify(commandFileStreamResult);

		await FileResultHelper.WriteFileResultAsync(commandFileStreamResult, context);

		var pipeWriter = context.Response.BodyWriter;
		var bailReadAsyncPipeReader = PipeReader.Create(commandFileStreamResult.FileStream);

		// Copying stops when the request is aborted.
		await bailReadAsyncPipeReader.CopyToAsync(pipeWriter, context.RequestAborted);

		// The stream is disposed here only when FileStreamFinished is false.
		if (commandFileStreamResult.FileStreamFinished)
		{
			return;
		}

		await commandFileStreamResult.FileStream.DisposeAsync();
	}
}
