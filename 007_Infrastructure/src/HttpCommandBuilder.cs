/*
 * Builds a command DTO plus a string property map from an HTTP request. ReadCommandAsync picks a
 * body reader from the Content-Type through the negotiator finder, starts reading the body,
 * gathers the reader's properties and overlays route values, then awaits the command. With no
 * Content-Type there is no reader, so the command comes from CreateInstance and the properties
 * hold only route values. An unknown Content-Type raises NotSupportedException before anything is
 * read.
 */
using System;
using BELLAREN.Infrastructure.Commands;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using System.Linq;
using BELLAREN;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Tracing;

internal class HttpCommandBuilder : ICommandReader {
    public async Task<CommandResult<ICommandDto>> ReadCommandAsync(Type commandType, HttpContext httpContext) {
        using var span = Tracer.StartSpan("HttpCommandBuilder.Build", SpanKind.Internal);

        var handler = this.GetBodyReader(httpContext.Request.ContentType);
        var commandTask = GetCommandAsync(commandType, httpContext, handler);
        var properties = GetProperties(httpContext, handler);
        AddRouteValues(httpContext, properties);

        var command = await commandTask;

        return new CommandResult<ICommandDto>(command, properties);
    }

    static async Task<ICommandDto> GetCommandAsync(Type commandType, HttpContext httpContext, IBodyReader? handler) {
        using var span = Tracer.StartSpan("HttpCommandBuilder.GetCommand", SpanKind.Internal);

        var commandAny = handler == null
            ? CreateInstance(commandType)
            : await handler.ReadBodyAsync(commandType, httpContext);

        // Both checks turn a null or wrongly typed result, whichever path produced it, into an
        // ArgumentException naming the requested type.
        if (commandAny == null) {
            throw new ArgumentException($"Cannot create instance of type {commandType}.");
        }

        if (commandAny is not ICommandDto command) {
            throw new ArgumentException($"Instance of type {commandType} must inherit from {nameof(ICommandDto)}.");
        }

        return command;
    }

    IBodyReader? GetBodyReader(string? contentType) {
        if (contentType.IsEmpty()) {
            return null;
        }

        var result = _handlers.FindNegotiator(contentType);

        if (result == null) {
            throw new NotSupportedException();
        }

        return result;
    }

    static object? CreateInstance(Type type) {
        // find a constructor with the less number of arguments, because they can be optional
        try {
            return Activator.CreateInstance(type);
        }
        catch {
            // Reached only when Activator throws, e.g. for a type without a parameterless
            // constructor. For a constructor (string name, int count) the call passes two nulls,
            // which reflection turns into name = null and count = 0.
            var constructorInfo = type.GetConstructors()
                .MinBy(x => x.GetParameters().Length);

            // MinBy yields null when the type has no public constructors at all.
            if (constructorInfo is null) {
                throw new ArgumentException($"No public constructor defined for type {type}");
            }

            var parameters = constructorInfo.GetParameters();

            return constructorInfo.Invoke(new object[parameters.Length]);
        }
    }

    static Dictionary<string, string> GetProperties(HttpContext context, IBodyReader? handler) {
        var properties = handler == null ? new Dictionary<string, string>() : handler.CollectHeaders(context);

        return properties;
    }

    static void AddRouteValues(HttpContext context, Dictionary<string, string> properties) {
        var routeData = context.GetRouteData();

        if (routeData.Values.Count == 0) {
            return;
        }

        foreach (var routeValue in routeData.Values) {
            // Route values overwrite any same-named entry from the reader, and a null route value
            // is stored as null despite the ! operator.
            properties[routeValue.Key] = routeValue.Value?.ToString()!;
        }
    }

    private readonly INegotiatorFinder _handlers;

    public HttpCommandBuilder(INegotiatorFinder handlers) {
        _handlers = handlers;
    }

    private static readonly ITracer Tracer = TraceManager.Get<HttpCommandBuilder>();
}

/// <summary>
/// Pairs the built command with the merged properties; the dictionary is held by reference, so the
/// struct being readonly does not stop callers from changing its entries.
/// </summary>
internal readonly struct CommandResult<T>
    where T : ICommandDto {
    public CommandResult(T command, Dictionary<string, string> properties) {
        Command = command;
        Properties = properties;
    }

    public T Command { get; }

    public Dictionary<string, string> Properties { get; }
}
