/*
 * Writes a command's result to the HTTP response inside a tracing span, letting the factory pick a
 * wrapper for the payload and that wrapper do the writing.
 */
using System.Threading.Tasks;
using BELLAREN.Infrastructure.Tracing;
using Microsoft.AspNetCore.Http;

internal class HttpResponseWriter : IRequestInvoker
{
    private static readonly ITracer _tracer = TraceManager.Get<HttpResponseWriter>();
    private readonly IResultFactory _resultFactory;

    public HttpResponseWriter(IResultFactory resultFactory)
    {
        _resultFactory = resultFactory;
    }

    public async Task InvokeAsync(object payload, HttpContext httpContext)
    {
        using var _ = _tracer.StartSpan("HttpResponseWriter.Write", SpanKind.Internal);
        await _resultFactory.CreateResultWrapper(payload)
            .WriteResultAsync(payload, httpContext);
    }
}
