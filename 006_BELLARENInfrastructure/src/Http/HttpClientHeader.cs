/*
 * Header with a key and its values, both settable only inside the class; the single-value
 * constructor wraps the value in a one-element list.
 */
using System.Collections.Generic;

namespace BELLAREN.Infrastructure.Http
{
    public class HttpClientHeader
    {
        public HttpClientHeader(string key, string value) : this(key, new List<string>() { value })
        {
        }

        public HttpClientHeader(string key, IEnumerable<string> value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; private set; }

        public IEnumerable<string> Value { get; private set; }
    }
}
