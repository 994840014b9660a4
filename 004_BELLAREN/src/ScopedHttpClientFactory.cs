/*
 * Supplies IHttpClient wrappers over clients from the framework IHttpClientFactory.
 * ScopedHttpClientFactory hands each wrapper the current container scope and the interceptor
 * pipeline, so requests pass through the registered interceptors. HttpClientFactoryProvider is a
 * static fallback that builds its own service provider and wraps clients without a scope or
 * interceptors.
 */
using System;
using System.Net.Http;
using BELLAREN.Infrastructure.Http;
using BELLAREN.Infrastructure.HttpClient;
using BELLAREN.Infrastructure.IoC;
using Microsoft.Extensions.DependencyInjection;
using IHttpClientFactory = BELLAREN.Infrastructure.Http.IHttpClientFactory;

internal class ScopedHttpClientFactory : IHttpClientFactory
{
    private readonly IContainerScope _containerScope;
    private readonly IHttpRequestInterceptors _requestPreProcessor;
    private readonly System.Net.Http.IHttpClientFactory _systemHttpClientFactory;

    public ScopedHttpClientFactory(
        IContainerScope containerScope,
        IHttpRequestInterceptors requestPreProcessor,
        System.Net.Http.IHttpClientFactory systemHttpClientFactory)
    {
        _containerScope = containerScope;
        _requestPreProcessor = requestPreProcessor;
        _systemHttpClientFactory = systemHttpClientFactory;
    }

    public IHttpClient Get()
    {
        // A new client is created on every call, and each one gets its own wrapper sharing this
        // factory's scope and interceptors.
        var httpClient = _systemHttpClientFactory.CreateClient();
        if (httpClient == null)
        {
            throw new ArgumentNullException();
        }

        return new BellarenHttpClient(_containerScope, _requestPreProcessor, httpClient);
    }
}
internal static class HttpClientFactoryProvider
{
    private static Microsoft.Extensions.DependencyInjection.ServiceProvider _serviceProvider;
    private static IHttpClientFactory _httpClientFactory;

    /// <summary>
    /// Built on first access and then reused.
    /// </summary>
    private static Microsoft.Extensions.DependencyInjection.ServiceProvider ServiceProvider => _serviceProvider ?? (_serviceProvider = CreateDefaultServiceProvider());

    /// <summary>
    /// Initialized once during type initialization, when the backing field is still null, so the
    /// factory is created then and the property always returns that one instance.
    /// </summary>
    public static IHttpClientFactory Factory { get; } = _httpClientFactory ?? (_httpClientFactory = CreateDefaultHttpClientFactory());

    private static Microsoft.Extensions.DependencyInjection.ServiceProvider CreateDefaultServiceProvider()
    {
        var serviceCollection = new Microsoft.Extensions.DependencyInjection.ServiceCollection();

        serviceCollection.AddHttpClient();

        return serviceCollection.BuildServiceProvider();
    }

    private static IHttpClientFactory CreateDefaultHttpClientFactory()
    {
        return new SystemHttpClientFactoryAdapter(ServiceProvider.GetRequiredService<System.Net.Http.IHttpClientFactory>());
    }

    private class SystemHttpClientFactoryAdapter : IHttpClientFactory
    {
        private readonly System.Net.Http.IHttpClientFactory _clientFactory;

        public SystemHttpClientFactoryAdapter(System.Net.Http.IHttpClientFactory clientFactory)
        {
            _clientFactory = clientFactory;
        }

        /// <summary>
        /// Each call creates a fresh client from the fallback provider's factory.
        /// </summary>
        public IHttpClient Get()
        {
            var systemHttpClient = _clientFactory.CreateClient();

            return new BellarenHttpClient(systemHttpClient);
        }
    }
}
