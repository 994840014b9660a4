/*
 * Reflection helpers that read custom attributes from a property or a type, including inherited
 * ones. GetAttribute returns the first matching attribute, or the given fallback when the member
 * is null or carries none. GetAttributes returns every match, or an empty array when the member is
 * null.
 */
using System;
using System.Linq;
using System.Reflection;

namespace BELLAREN.Infrastructure.Swagger.Extensions
{
    public static class AttributeExtensions
    {
        public static TAttribute GetAttribute<TAttribute>(this PropertyInfo property, TAttribute description) where TAttribute : Attribute
        {
            // When several matching attributes are applied, FirstOrDefault takes whichever the
            // runtime lists first. The fallback is used only when there is no match at all.
            return (property?.GetCustomAttributes(typeof(TAttribute), true).FirstOrDefault() ?? description) as TAttribute;
        }

        public static TAttribute GetAttribute<TAttribute>(this Type property, TAttribute description) where TAttribute : Attribute
        {
            return (property?.GetCustomAttributes(typeof(TAttribute), true).FirstOrDefault() ?? description) as TAttribute;
        }

        public static TAttribute[] GetAttributes<TAttribute>(this PropertyInfo property) where TAttribute : Attribute
        {
            return (property?.GetCustomAttributes(typeof(TAttribute), true).Select(x => x as TAttribute).ToArray()) ?? Array.Empty<TAttribute>();
        }

        public static TAttribute[] GetAttributes<TAttribute>(this Type property) where TAttribute : Attribute
        {
            return (property?.GetCustomAttributes(typeof(TAttribute), true).Select(x => x as TAttribute).ToArray()) ?? Array.Empty<TAttribute>();
        }
    }
}
