/*
 * Wires outgoing HTTP support into the container and turns commands into request URLs. The startup
 * module registers the interceptor pipeline and the interceptor map as singletons and adds the
 * framework HTTP client factory to the service collection. CommandUrlBuilder picks the host and
 * looks up the command's Http channel descriptor. When the route contains a template marker, it
 * renders the route through ICommandRouteTemplateStrategy before joining it to the host.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.CommandGateway;
using BELLAREN.Infrastructure.CommandGateway.ChannelResolvers;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.Http;
using BELLAREN.Infrastructure.HttpClient;
using BELLAREN.Infrastructure.IoC;

internal class HttpClientStartupModule : StartupModuleBase, IServiceCollectionInitializer
{
    public override string Name => StringTable.GetString(27244);

    public override void Configure(IRegistrationBuilder registrar)
    {
        registrar.Register<HttpRequestInterceptors>().As<IHttpRequestInterceptors>().Singleton();
        registrar.Register<RequestInterceptorsMap>().As<IHttpRequestInterceptorsMap>().Singleton();
    }

    public void InitializeServiceCollection(IServiceCollection serviceCollection)
    {
        serviceCollection.AddHttpClient();
    }
}

internal class CommandUrlBuilder : IHttpCommandUrlBuilder
{
    private IChannelAttributeReader _channelAttributeReader;
    private readonly ICommandRouteTemplateStrategy _commandRoutTemplateStrategy;

    public CommandUrlBuilder(IChannelAttributeReader channelAttributeReader, ICommandRouteTemplateStrategy commandRoutTemplateStrategy)
    {
        _channelAttributeReader = channelAttributeReader;
        _commandRoutTemplateStrategy = commandRoutTemplateStrategy;
    }

    public string BuildUrl(string host, ICommandDto command)
    {
        // A command implementing ICommandHostOverride with a non-blank Host replaces the given
        // host. This check runs first, so a null command passes through it and reaches the null
        // check below.
        if (command is BELLAREN.Core.Transactions.ICommandHostOverride commandHostOverride && !string.IsNullOrWhiteSpace(commandHostOverride.Host))
        {
            host = commandHostOverride.Host;
        }
        if (string.IsNullOrEmpty(host))
        {
            throw new ArgumentNullException(StringTable.GetString(27347));
        }
        if (command == null)
        {
            throw new ArgumentNullException(StringTable.GetString(27328));
        }

        ChannelDescriptor channelDescriptor = null;

        var hasHttpRoute = _channelAttributeReader.TryGet(ChannelDescriptorType.Http, command, out channelDescriptor);

        if (hasHttpRoute)
        {
            var routeTemplate = channelDescriptor.Value;
            if (IsRoutePathTemplate(routeTemplate))
            {
                routeTemplate = _commandRoutTemplateStrategy.Render(routeTemplate, command);
            }

            var uri = new System.Uri(new System.Uri(host), routeTemplate).ToString();

            return uri;
        }

        // Commands with no Http channel descriptor yield null instead of an exception.
        return null;
    }

    private bool IsRoutePathTemplate(string path)
    {
        return path.Contains(StringTable.GetString(26939));
    }
}
