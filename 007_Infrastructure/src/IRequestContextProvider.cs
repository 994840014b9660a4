/*
 * Read-only counterpart of IHttpContextAccessor, exposing an HttpContext without a setter.
 */
using Microsoft.AspNetCore.Http;

internal interface IRequestContextProvider
{
	HttpContext HttpContext { get; }
}
