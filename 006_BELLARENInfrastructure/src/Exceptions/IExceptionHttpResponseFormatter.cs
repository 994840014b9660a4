/*
 * Builds an HTTP error response from an exception and request metadata, asynchronously.
 */
using System.Threading.Tasks;

namespace BELLAREN.Infrastructure.Exceptions
{
    public interface IExceptionHttpResponseFormatter
    {
        Task<HttpErrorResponse> GetResponse(System.Exception exception, HttpRequestMetadata requestMetadata);
    }
}
