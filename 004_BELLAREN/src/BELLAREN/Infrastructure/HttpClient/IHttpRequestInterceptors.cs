/*
 * Runs hooks around an HTTP client request, one before it and one after it, each given the
 * container scope, URL, method and request.
 */
using System.Net.Http;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.Http;
using BELLAREN.Infrastructure.IoC;

namespace BELLAREN.Infrastructure.HttpClient
{
    public interface IHttpRequestInterceptors
    {
        Task PreRequest(IContainerScope scope, string url, string method, HttpClientRequest request);
        Task PostRequest(IContainerScope scope, string url, string method, HttpClientRequest request);
    }
}
