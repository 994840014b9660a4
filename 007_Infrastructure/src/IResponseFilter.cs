/*
 * Paired OnEnter and OnExit hooks, each given the HttpContext and HttpCommandDescriptor.
 */
using Microsoft.AspNetCore.Http;

internal interface IResponseFilter
{
	void OnEnter(HttpContext httpContext, HttpCommandDescriptor descriptor);
	void OnExit(HttpContext httpContext, HttpCommandDescriptor descriptor);
}
