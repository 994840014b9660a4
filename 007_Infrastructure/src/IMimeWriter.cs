/*
 * Contract for writers that write an object to an HttpContext asynchronously and list their
 * supported MIME types.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

internal interface IMimeWriter
{
	string[] SupportedMimeTypes { get; }
	Task WriteAsync(object data, HttpContext httpContext);
}
