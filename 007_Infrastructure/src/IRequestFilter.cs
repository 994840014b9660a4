/*
 * Paired BeforeExecute and AfterExecute hooks, each receiving the HttpContext and command
 * descriptor.
 */
using Microsoft.AspNetCore.Http;

internal interface IRequestFilter
{
	void BeforeExecute(HttpContext httpContext, HttpCommandDescriptor descriptor);
	void AfterExecute(HttpContext httpContext, HttpCommandDescriptor descriptor);
}
