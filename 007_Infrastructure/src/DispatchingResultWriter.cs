/*
 * Writes any result in the format the request's Accept header asks for, by passing it to the
 * writer the format resolver picks.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

internal class DispatchingResultWriter : IObjectResultWriter, IResultWriter
{
	private readonly IFormatResolver formatResolver;

	public DispatchingResultWriter(IFormatResolver formatResolver)
	{
		this.formatResolver = formatResolver;
	}

	/// <inheritdoc />
	public Task WriteResultAsync(object result, HttpContext context)
	{
		var writer = this.formatResolver.ResolveWriter(context.Request.Headers.Accept);

		// When no writer fits the Accept header, the request fails instead of getting a body in an
		// unasked format.
		if (writer == null)
		{
			throw new InvalidOperationException();
		}

		return writer.WriteAsync(result, context);
	}
}
