/*
 * Request data passed to error formatting: headers keyed by name, each with several values, plus
 * the path.
 */
using System.Collections.Generic;

namespace BELLAREN.Infrastructure.Exceptions
{
    public class HttpRequestMetadata
    {
        public Dictionary<string, IEnumerable<string>> Headers { get; set; }

        public string Path { get; set; }

        public HttpRequestMetadata()
        {
        }
    }
}
