/*
 * Class-only attribute collecting tag strings; because of params, calling it with no tags gives an
 * empty array.
 */
using System;

namespace BELLAREN.Infrastructure.OpenApi
{
    [AttributeUsage(AttributeTargets.Class)]
    public class OpenApiTagsAttribute : Attribute
    {
        public string[] Tags { get; set; }

        public OpenApiTagsAttribute(params string[] tags)
        {
            Tags = tags;
        }
    }
}
