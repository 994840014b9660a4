/*
 * Exception that carries the status code, headers and body of an HTTP response, all read-only for
 * callers that catch it.
 */
using System.Collections.Generic;
using System.Net;

namespace BELLAREN.Infrastructure.Http
{
    public class HttpClientErrorStatusException : HttpClientException
    {
        public HttpStatusCode StatusCode { get; }

        public Dictionary<string, IEnumerable<string>> Headers { get; }

        public string ResponseBody { get; }

        public HttpClientErrorStatusException(HttpStatusCode statusCode, Dictionary<string, IEnumerable<string>> headers, string responseBody)
        {
            StatusCode = statusCode;
            Headers = headers;
            ResponseBody = responseBody;
        }

        /// <summary>
        /// Interpolating the enum prints its member name, so status 404 adds
        /// "HttpStatusCode=NotFound" after the base message.
        /// </summary>
        public override string Message => $"{base.Message} HttpStatusCode={StatusCode}";
    }
}
