/*
 * Attribute recording a response type; it can be changed after construction and applied to any
 * target.
 */
using System;

namespace BELLAREN.Infrastructure.OpenApi
{
    public class OpenApiResponseAttribute : Attribute
    {
        public Type ResponseType { get; set; }

        public OpenApiResponseAttribute(Type typeResponse)
        {
            ResponseType = typeResponse;
        }
    }
}
