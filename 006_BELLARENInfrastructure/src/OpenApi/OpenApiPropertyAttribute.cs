/*
 * Attribute giving a name and an optional description that defaults to null; with no
 * AttributeUsage it can go on any target.
 */
using System;

namespace BELLAREN.Infrastructure.OpenApi
{
    public class OpenApiPropertyAttribute : Attribute
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public OpenApiPropertyAttribute(string name, string description = null)
        {
            Name = name;
            Description = description;
        }
    }
}
