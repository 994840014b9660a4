/*
 * Runs every interceptor from the map around an HTTP request, calling PreRequest before it and
 * PostRequest after it.
 */
using System.Threading.Tasks;
using BELLAREN.Infrastructure.Http;
using BELLAREN.Infrastructure.HttpClient;
using BELLAREN.Infrastructure.IoC;

internal class HttpRequestInterceptors : IHttpRequestInterceptors
{
    private readonly IHttpRequestInterceptorsMap _interceptors;

    public HttpRequestInterceptors(IHttpRequestInterceptorsMap interceptors)
    {
        _interceptors = interceptors;
    }

    public async Task PreRequest(IContainerScope context, string baseUrl, string relativeUrl, HttpClientRequest request)
    {
        // Interceptors are awaited one at a time in the order the map returns them, so each sees
        // changes the earlier ones made to the request; an exception stops the remaining ones.
        foreach (var httpRequestInterceptor in _interceptors.Get())
        {
            await httpRequestInterceptor.PreRequest(context, baseUrl, relativeUrl, request);
        }
    }

    public async Task PostRequest(IContainerScope context, string baseUrl, string relativeUrl, HttpClientRequest request)
    {
        foreach (var httpRequestInterceptor in _interceptors.Get())
        {
            await httpRequestInterceptor.PostRequest(context, baseUrl, relativeUrl, request);
        }
    }
}
