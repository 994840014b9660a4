/*
 * Takes resultType as object, unlike the Type parameters elsewhere, plus the HttpContext,
 * returning a Task.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

internal interface IRequestInvoker
{
	Task InvokeAsync(object resultType, HttpContext httpContext);
}
