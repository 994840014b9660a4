/*
 * Exception-handling middleware that wraps every later pipeline stage and turns any exception
 * escaping it into an error response. The response comes from the registered
 * IExceptionHttpResponseFormatter, which receives the exception along with the request path and
 * headers. That exception is logged unless it already carries an ErrorId entry. The formatter's
 * status code, headers and body are written only while the response has not started. If building
 * or writing that response fails, both exceptions are logged together and a bare 500 status is set
 * when still possible, with nothing rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.AspNetCore;
using BELLAREN.Infrastructure.Exceptions;
using BELLAREN.Infrastructure.Logging;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

internal class LoggerMiddlewareModule : StartupModuleBase, IApplicationBuilderModule
{
    public override int? Order { get { return 10; } }
    public override string Name { get { return "LoggerMiddleware"; } }

    public void ConfigureAspNetApp(IApplicationBuilder app)
    {
        // Everything registered after this module runs inside next, so its exceptions land in the
        // catch below.
        app.Use(async (httpContext, next) =>
        {
            try
            {
                await next.Invoke();
            }
            catch (Exception ex)
            {
                // The formatter is resolved from the application's root services at the moment an
                // exception is caught, not once at startup.
                await HandleExceptionAsync(ex, httpContext,
                    app.ApplicationServices.GetRequiredService<IExceptionHttpResponseFormatter>());
            }
        });
    }

    private static async Task HandleExceptionAsync(Exception ex, HttpContext httpContext,
        IExceptionHttpResponseFormatter exceptionResponseFormatter)
    {
        try
        {
            await WriteErrorResponseAsync(ex, httpContext, exceptionResponseFormatter);
        }
        catch (Exception innerEx)
        {
            // The AggregateException keeps the formatting failure and the original exception
            // together in one log entry. The catch swallows both, so the request ends here.
            logger.Error(new AggregateException(innerEx, ex),
                "A problem has occurred when generating a response to a caught exception.");
            // Headers already sent to the client cannot take a new status code.
            if (!httpContext.Response.HasStarted)
            {
                httpContext.Response.StatusCode = 500;
            }
        }
    }

    private static async Task WriteErrorResponseAsync(Exception ex, HttpContext httpContext,
        IExceptionHttpResponseFormatter exceptionResponseFormatter)
    {
        // We don't have common convention to communicate an issue with application services in HTTP API.
        // Status codes and their semantics assume web server level issues. 
        // This code tries to standardize response payload and status codes for the common scenarios
        // in order to promote API understandability and interoperability.
        var httpRequestMetadata = new HttpRequestMetadata
        {
            Path = httpContext.Request.Path,
            Headers = httpContext.Request.Headers.ToDictionary(
                kv => kv.Key,
                kv => kv.Value.AsEnumerable())
        };

        HttpErrorResponse exceptionResponse =
            await exceptionResponseFormatter.GetResponse(ex, httpRequestMetadata);

        // An exception that already has an ErrorId in its Data is not logged again here; its
        // response is still written.
        if (!ex.Data.Contains("ErrorId"))
        {
            logger.Error(exceptionResponse.ErrorId, "ErrorResponseBody", exceptionResponse.Body, ex);
        }

        // After the response has started, its headers and status are fixed, so the error response
        // is skipped entirely.
        if (!httpContext.Response.HasStarted)
        {
            AppendResponseHeaders(httpContext, exceptionResponse);
            httpContext.Response.StatusCode = (int)exceptionResponse.StatusCode;
            await httpContext.Response.WriteAsync(exceptionResponse.Body);
        }
    }

    private static void AppendResponseHeaders(HttpContext httpContext, HttpErrorResponse exceptionResponse)
    {
        // Each header may carry several values, and all of them are appended under the same name.
        foreach (KeyValuePair<string,IEnumerable<string>> header in exceptionResponse.Headers)
        {
            httpContext.Response.Headers.Append(header.Key, header.Value.ToArray());
        }
    }

    private static readonly ILogger logger = LogManager.Get("LoggerMiddleware");
}
