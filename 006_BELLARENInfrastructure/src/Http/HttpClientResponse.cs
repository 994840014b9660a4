/*
 * Received HTTP response with headers, a status code and a body of type TResult.
 */
using System.Collections.Generic;
using System.Net;

namespace BELLAREN.Infrastructure.Http
{
    public class HttpClientResponse<TResult>
    {
        public ICollection<HttpClientHeader> Headers { get; set; }

        public HttpStatusCode ResponseCode { get; set; }

        public TResult ContentValue { get; set; }
    }
}
