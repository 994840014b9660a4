/*
 * Contract for readers that build an object of a requested Type from an HttpContext body and list
 * their supported MIME types.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

internal interface IBodyReader
{
	string[] SupportedMimeTypes { get; }

	Task<object> ReadBodyAsync(Type resultType, HttpContext httpContext);
	Dictionary<string, string> CollectHeaders(HttpContext httpContext);
}
