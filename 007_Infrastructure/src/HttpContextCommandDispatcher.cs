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

/// <summary>
/// Turns a request into a command and runs it through the receiver interceptors: before, around
/// dispatch, then after.
/// </summary>
internal class HttpContextCommandDispatcher : IHttpContextCommandDispatcher
{
    private static readonly ILogger _logger = LogFactory.Get(nameof(HttpContextCommandDispatcher));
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
        using var _ = _tracer.Span("HttpContextCommandDispatcher.Handle", SpanKind.Internal);
        // Build Command
        var commandResult = await _commandMapper.ReadCommandAsync(commandType, httpContext);
        var command = commandResult.Command;
        var properties = commandResult.Properties;
        httpContext.RequestServices.GetRequiredService<IContextProvider>()
            .Set(new HttpContextValuesProvider(httpContext));
        // Optional service; if it is not registered, the history step is skipped.
        httpContext.RequestServices.GetService<IActionsScopeHistory>()
            ?.SetHttpCommand(command);
        var commandDispatcher = httpContext.RequestServices.GetRequiredService<ICommandDispatcher>();
        var httpContextData = httpContext.RequestServices.GetRequiredService<IHttpContext>();
        var containerScope = httpContext.RequestServices.GetRequiredService<IContainerScope>();
        var commandReceiverInterceptors =
            httpContext.RequestServices.GetRequiredService<ICommandReceiverInterceptors>();
        // Run before receive command
        await commandReceiverInterceptors.BeforeReceive(containerScope, command);
        // Dispatch command
        var result = await commandReceiverInterceptors.ReceiveCommand(
            containerScope,
            command,
            () => commandDispatcher.DispatchCommand(command, properties)
        );
        await commandReceiverInterceptors.AfterReceive(containerScope, command);
        // A command that wrote its own response sets IsHandled, and the result is then not written
        // a second time.
        if (!httpContextData.IsHandled)
            await _responseWriter.Write(result, httpContext);
    }
}
