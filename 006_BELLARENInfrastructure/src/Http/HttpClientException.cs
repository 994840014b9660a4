/*
 * Abstract base for HTTP client exceptions, which only subclasses can construct.
 */
using System;

namespace BELLAREN.Infrastructure.Http
{
    public abstract class HttpClientException : Exception
    {
        protected HttpClientException()
        {
        }
    }
}
