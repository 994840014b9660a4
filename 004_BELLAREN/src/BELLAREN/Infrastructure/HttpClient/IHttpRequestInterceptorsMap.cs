/*
 * Holds HTTP request interceptors, which are registered one at a time and read back as a list.
 */
using System.Collections.Generic;
using BELLAREN.Infrastructure.Http;

namespace BELLAREN.Infrastructure.HttpClient
{
    public interface IHttpRequestInterceptorsMap
    {
        List<IHttpRequestInterceptor> Get();
        void Register(IHttpRequestInterceptor receiverInterceptor);
    }
}
