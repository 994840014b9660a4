/*
 * Media type constant for service problem-details responses, a variant of problem+json.
 */
namespace BELLAREN.Infrastructure.Http
{
    public static class ContentTypes
    {
        /// <summary>
        /// Rfc7807/RFC 9457
        /// </summary>
        public const string ServiceProblemDetailsJson = "application/service-problem+json";
    }
}
