/*
 * Exposes an HttpContext that callers can both read and replace through the setter.
 */
using Microsoft.AspNetCore.Http;

internal interface IHttpContextAccessor
{
	HttpContext HttpContext { get; set; }
}
