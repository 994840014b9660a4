/*
 * Keeps at most one interceptor per concrete type, keyed by the lowercased full type name, and
 * hands out copies of the collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BELLAREN.Infrastructure.Http;
using BELLAREN.Infrastructure.HttpClient;

internal class RequestInterceptorsMap : IHttpRequestInterceptorsMap
{
    private readonly Dictionary<string, IHttpRequestInterceptor> _requestPreProcessors = new Dictionary<string, IHttpRequestInterceptor>();

    public RequestInterceptorsMap(IEnumerable<IHttpRequestInterceptor> requestPreProcessors)
    {
        // A null sequence leaves the map empty, while a null item in it throws.
        requestPreProcessors?.ToList().ForEach(Register);
    }

    public List<IHttpRequestInterceptor> Get()
    {
        return _requestPreProcessors.Values.ToList();
    }

    public void Register(IHttpRequestInterceptor interceptor)
    {
        if (interceptor == null)
        {
            throw new ArgumentNullException(StringTable.GetString(27032));
        }

        var key = interceptor.GetType().FullName.ToLower();

        // The first registration wins, and a later instance of the same type is ignored without
        // error.
        if (!_requestPreProcessors.ContainsKey(key))
        {
            _requestPreProcessors[key] = interceptor;
        }
    }
}
