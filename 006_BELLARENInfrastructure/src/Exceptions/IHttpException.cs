/*
 * Lets an exception name its HTTP status; null means no status is given.
 */
using System.Net;

namespace BELLAREN.Infrastructure.Exceptions
{
    public interface IHttpException
    {
        HttpStatusCode? HttpCode { get; }
    }
}
