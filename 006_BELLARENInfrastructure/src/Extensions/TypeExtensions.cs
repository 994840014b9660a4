using System;

namespace BELLAREN.Infrastructure.Extensions
{
    public static class TypeExtensions
    {
        /// <summary>
        /// True when <paramref name="type"/> is <paramref name="other"/> or can be assigned to it.
        /// </summary>
        public static bool Is(this Type type, Type other)
        {
            return other.IsAssignableFrom(type);
        }
    }
}
