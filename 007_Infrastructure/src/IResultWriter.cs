/*
 * Writes an object result to an HttpContext asynchronously and reports the Type it handles.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

internal interface IResultWriter
{
	System.Type ResultType { get; }
	Task WriteResultAsync(object result, HttpContext httpContext);
}
