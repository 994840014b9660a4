using System.IO;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.Http;
using Microsoft.Extensions.Primitives;

namespace BELLAREN.Infrastructure
{
    /// <summary>
    /// The HTTP request being handled, as handlers see it: cookies, headers, query, and replies
    /// that the handler writes itself (<see cref="IsHandled"/>).
    /// </summary>
    public interface IHttpContext
    {
        void ClearAllCookies(string[] cookies = null);

        void AddCookieResponse(string key, string value);

        void AddCookieResponse(string key, string value, CookieConfiguration configuration);

        string GetCookieRequest(string key);

        void Redirect(string url);

        bool IsHandled { get; }

        Task ReturnBytes(byte[] content, string fileName, string contentType = null);

        Task ReturnHtml(string html);

        Task ReturnStream(Stream stream);

        bool IsResponseHeadersContainsKey(string key);

        bool IsRequestHeadersContainsKey(string key);

        string GetRequestHeader(string key);

        void AddResponseHeader(string key, StringValues value);

        bool IsRequestPathStartsWithSegments(string segment);

        string GetQueryParam(string key);
    }
}
