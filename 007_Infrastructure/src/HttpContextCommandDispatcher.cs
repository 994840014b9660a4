/*
 * Handles one HTTP request for a known command type. It reads the command and its properties from
 * the request and publishes the request values to the scoped context provider. It records the
 * command in action history when that service exists. It then runs the interceptors' PreReceive,
 * Receive and PostReceive steps around the command dispatcher. The result is written only if
 * nothing marked the request as handled. Every service besides the reader and writer comes from
 * the request's scoped RequestServices.
 */
using System;
using System.Threading.Tasks;
using BELLAREN.Core.Commands.Interceptors;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.AspNetCore.Dispatcher;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.Logging;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using BELLAREN.Infrastructure.Tracing;

internal class HttpContextCommandDispatcher : IHttpContextCommandDispatcher
{
    private static readonly ILogger _logger = LogManager.Get(nameof(HttpContextCommandDispatcher));
    private readonly ICommandReader _commandMapper;
    private readonly IRequestInvoker _responseWriter;
    private static readonly ITracer _tracer = TraceManager.Get<HttpContextCommandDispatcher>();

    public HttpContextCommandDispatcher(
        ICommandReader commandMapper,
        IRequestInvoker responseWriter)
    {
        _commandMapper = commandMapper;
        _responseWriter = responseWriter;
    }

    public async Task Handle(HttpContext httpContext, Type commandType)
    {
        using var _ = _tracer.StartSpan("HttpContextCommandDispatcher.Handle", SpanKind.Internal);
        // Build Command
        var commandResult = await _commandMapper.ReadCommandAsync(commandType, httpContext);
        var command = commandResult.Command;
        var properties = commandResult.Properties;
        // Set before any interceptor or handler runs, so they see this request's values.
        httpContext.RequestServices.GetRequiredService<IContextProvider>()
            .Set(new HttpContextValuesProvider(httpContext));
        // GetService returns null when no history service is registered, and then recording is
        // skipped.
        httpContext.RequestServices.GetService<IActionsScopeHistory>()
            ?.Register(command);
        var commandDispatcher = httpContext.RequestServices.GetRequiredService<ICommandDispatcher>();
        var httpContextData = httpContext.RequestServices.GetRequiredService<IHttpContext>();
        var containerScope = httpContext.RequestServices.GetRequiredService<IContainerScope>();
        var commandReceiverInterceptors =
            httpContext.RequestServices.GetRequiredService<ICommandReceiverInterceptors>();
        // Run before receive command
        await commandReceiverInterceptors.PreReceive(containerScope, command);
        // Dispatch command
        var result = await commandReceiverInterceptors.Receive(
            containerScope,
            command,
            () => commandDispatcher.Handle(command, properties)
        );
        // If any earlier step throws, the exception propagates and neither PostReceive nor the
        // response write runs.
        await commandReceiverInterceptors.PostReceive(containerScope, command);
        // When IsHandled was set on the request-scoped IHttpContext during the pipeline, the
        // result is discarded.
        if (!httpContextData.IsHandled)
            await _responseWriter.InvokeAsync(result, httpContext);
    }
}
