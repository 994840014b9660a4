/*
 * Outgoing HTTP request description: headers, content type and an untyped body object.
 */
using System.Collections.Generic;

namespace BELLAREN.Infrastructure.Http
{
    public class HttpClientRequest
    {
        public ICollection<HttpClientHeader> Headers { get; set; }
       
        public string ContentType { get; set; }

        public object ContentValue { get; set; }
    }
}
