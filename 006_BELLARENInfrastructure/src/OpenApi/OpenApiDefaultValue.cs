/*
 * Class-only attribute storing an arbitrary default value, which is null when no argument is
 * given.
 */
using System;

namespace BELLAREN.Infrastructure.OpenApi
{
    [AttributeUsage(AttributeTargets.Class)]
    public class OpenApiDefaultValue : Attribute
    {
        public object DefaultValue;

        public OpenApiDefaultValue(object defaultValue = null)
        {
            DefaultValue = defaultValue;
        }
    }
}
