/*
 * Class-only attribute recording an HttpMethod value, fixed at construction through a get-only
 * property.
 */
using System;

namespace BELLAREN.Infrastructure.OpenApi
{
    [AttributeUsage(AttributeTargets.Class)]
    public class OpenApiHttpMethodAttribute : Attribute
    {
        public HttpMethod Method { get; }

        public OpenApiHttpMethodAttribute(HttpMethod method)
        {
            Method = method;
        }
    }
}
