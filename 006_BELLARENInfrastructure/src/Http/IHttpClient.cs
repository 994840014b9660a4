using System;
using System.IO;
using System.Threading.Tasks;

namespace BELLAREN.Infrastructure.Http
{
    /// <summary>
    /// Klient HTTP z interceptorami żądań.
    /// </summary>
    public interface IHttpClient : IDisposable
    {
        Task Send(string url, HttpClientRequest request, string method = "POST");

        Task<HttpClientResponse<byte[]>> SendAndReceiveBytes(string url, HttpClientRequest request, string method = "POST");

        Task<HttpClientResponse<Stream>> SendAndReceiveStream(string url, HttpClientRequest request, string method = "POST");

        Task<HttpClientResponse<string>> SendAndReceiveString(string url, HttpClientRequest request, string method = "POST");
    }
}
