/*
 * Builds the HTTP route list for commands. It reads each HttpCommandAttribute on every key type in
 * the command handler index and appends the attribute's Route to that type's resolved route path.
 * Each descriptor holds the route, the key and value types, and an optional upload size limit.
 * That limit comes from a CommandSizeLimitAttribute or, for file commands, from the bound
 * "commands" configuration. The list is built on the first GetHandlers call and cached in a field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.Commands.Options;
using BELLAREN.Infrastructure.Configuration;
using BELLAREN.Infrastructure.Logging;
using BELLAREN.Infrastructure.IoC;
using Microsoft.Extensions.Configuration;
using BELLAREN.Infrastructure.Extensions;

internal class HttpCommandRouteMap : IRouteSource
{
    private static readonly ILogger _logger = BELLAREN.Infrastructure.Logging.LogManager.Get(
        nameof(HttpCommandRouteMap)
    );
    private readonly ICommandHandlerMap _commandHandlerMap;
    private readonly IRuntimeServicesApp _runtimeServices;
    /// <summary>
    /// Bound once in the constructor, so later configuration changes are not seen; stays null when
    /// the "commands" section does not bind to anything.
    /// </summary>
    private readonly CommandsOptions? _commandsOptions;
    /// <summary>
    /// Null until the first GetHandlers call, which fills it with Map's result.
    /// </summary>
    private List<HttpCommandDescriptor>? _httpCommandRoutes;

    public HttpCommandRouteMap(
        ICommandHandlerMap commandHandlerMap,
        IRuntimeServicesApp runtimeServices,
        IBellarenConfigurationBuilder configurationBuilder)
    {
        _commandHandlerMap = commandHandlerMap;
        _runtimeServices = runtimeServices;
        _commandsOptions = configurationBuilder.Configuration.GetSection(
            "commands"
        )!.Get<CommandsOptions>();
    }

    public IReadOnlyCollection<HttpCommandDescriptor> GetHandlers()
    {
        // Later calls return the same cached list without walking the handler index again.
        if (_httpCommandRoutes == null)
        {
            _httpCommandRoutes = Map();
            _logger.Info(
                "Registering commands maps length {HandlersMapRoutesLength}",
                _httpCommandRoutes.Count
            );
        }
        return _httpCommandRoutes;
    }

    private List<HttpCommandDescriptor> Map()
    {
        var httpCommandRoutes = new Dictionary<string, HttpCommandDescriptor>();
        foreach (var map in _commandHandlerMap.Index)
        {
            // Inherited attributes count too; a type with no attribute yields no route, and one
            // with two attributes yields two routes.
            var attributes = map.Key.GetCustomAttributes<HttpCommandAttribute>(inherit: true)
                .ToList();
            foreach (var commandRoute in GetCommandRoutes(map, attributes))
            {
                // Routes are keyed by their full path, so when two attributes produce
                // "/orders/create" the later one replaces the earlier after this warning.
                if (httpCommandRoutes.TryGetValue(commandRoute.Route, out var existingRoute))
                {
                    _logger.Warn(
                        $"Route for route {commandRoute.Route} already exists. " +
                        $"Current CommandType: {existingRoute.CommandType} for HandlerType: {existingRoute.HandlerType}; " +
                        $"new CommandType: {commandRoute.CommandType} for HandlerType: {commandRoute.HandlerType}"
                    );
                }
                httpCommandRoutes[commandRoute.Route] = commandRoute;
            }
        }
        return httpCommandRoutes.Select(x => x.Value)
            .ToList();
    }

    private IEnumerable<HttpCommandDescriptor> GetCommandRoutes(
        KeyValuePair<Type, Type> map,
        List<HttpCommandAttribute> attributes)
    {
        foreach (var attribute in attributes)
        {
            // One descriptor per attribute, built lazily as Map enumerates.
            yield return GetCommandRouteV1(map, attribute);
        }
    }

    private static bool HasCommandLimitAttribute(HttpCommandAttribute e) => !string.IsNullOrWhiteSpace(e.Route);

    private HttpCommandDescriptor GetCommandRouteV1(KeyValuePair<Type, Type> map, HttpCommandAttribute attribute)
    {
        // Slashes are forced on both ends so the attribute's Route is appended directly,
        // e.g. "orders" becomes "/orders/" and then "/orders/create"; a leading slash of the Route
        // is dropped, since "//" stops the host at start.
        var routePath = map.Key.GetRoutePath()
                        .EnsurePathStartsWithSlash()
                        .EnsurePathEndsWithSlash();
        // An empty Route gives just the resolved base path, which keeps its trailing slash.
        var route = _runtimeServices.ResolveRoutePath(routePath) + attribute.Route.TrimStart('/');
        return new HttpCommandDescriptor(route, map.Key, map.Value, GetFileUploadLimit(map.Key));
    }

    /// <summary>
    /// An explicit CommandSizeLimitAttribute wins, even on non-file commands. Otherwise only file
    /// commands get a limit, from configuration File.SizeLimit; everything else gets null.
    /// </summary>
    private long? GetFileUploadLimit(Type commandType)
    {
        var commandAttribute = commandType.GetCustomAttribute<CommandSizeLimitAttribute>(inherit: true);
        if (commandAttribute != null)
            return commandAttribute.Limit.ToSizeInBytes();
        var isFileCommand = IsFileCommand(commandType);
        if (!isFileCommand)
            return null;
        var commandsOptions = _commandsOptions;
        // Without a bound "commands" section, a file command with no size-limit attribute has no
        // limit.
        if (commandsOptions is null)
            return null;
        return commandsOptions.File?.SizeLimit?
            .ToSizeInBytes();
    }

    private static bool IsFileCommand(Type commandType)
    {
        var isFileCommand = commandType.GetCustomAttribute<FileCommandAttribute>(inherit: true) != null;
        return isFileCommand;
    }
}
