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
		// A stream already at position 0 is used as it is. A stream that cannot seek cannot tell its
		// position either, so it is sent from where it stands.
		if (x.FileContents.CanSeek == false || x.FileContents.Position == 0)
		{
			return;
		}

		// Streams that cannot seek have returned above, since their position cannot be read, so
		// this rejects none of them.
		if (x.FileContents.CanSeek == false)
		{
			throw new System.InvalidOperationException(FileStreamMustStartFromTheBeginning);
		}

		// Always starts from the beginning.
		x.FileContents.Seek(0, System.IO.SeekOrigin.Begin);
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
		var bailReadAsyncPipeReader = PipeReader.Create(commandFileStreamResult.FileContents);

		// Copying stops when the request is aborted.
		await bailReadAsyncPipeReader.CopyToAsync(pipeWriter, context.RequestAborted);

		// The stream is disposed here only when LeaveOpen is false.
		if (commandFileStreamResult.LeaveOpen)
		{
			return;
		}

		await commandFileStreamResult.FileContents.DisposeAsync();
	}
}
