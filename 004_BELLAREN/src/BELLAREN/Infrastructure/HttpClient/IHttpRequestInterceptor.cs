using System.Threading.Tasks;
using BELLAREN.Infrastructure.Http;
using BELLAREN.Infrastructure.IoC;

namespace BELLAREN.Infrastructure.HttpClient
{
    /// <summary>
    /// Interceptor żądania HTTP wywoływany przed i po wysłaniu.
    /// </summary>
    public interface IHttpRequestInterceptor
    {
        Task PreRequest(IContainerScope scope, string url, string method, HttpClientRequest request);

        Task PostRequest(IContainerScope scope, string url, string method, HttpClientRequest request);
    }
}
