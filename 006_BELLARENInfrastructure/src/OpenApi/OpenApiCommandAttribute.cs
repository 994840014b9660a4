/*
 * Attribute holding a command's name, description and group; with no AttributeUsage it takes the
 * defaults, so it fits any target once per element.
 */
using System;

namespace BELLAREN.Infrastructure.OpenApi
{
    public class OpenApiCommandAttribute : Attribute
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public string Group { get; set; }

        public OpenApiCommandAttribute(string name, string description, string group)
        {
            Description = description;
            Name = name;
            Group = group;
        }
    }
}
