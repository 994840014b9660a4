using System;

namespace BELLAREN.Infrastructure.Extensions
{
    public static class RouteExtensions
    {
        /// <summary>
        /// The route path of a command type: the name of the service (assembly) it belongs to.
        /// </summary>
        public static string GetRoutePath(this Type type)
        {
            return type.Assembly.GetName().Name;
        }

        public static string EnsurePathStartsWithSlash(this string path)
        {
            return string.IsNullOrEmpty(path) ? "/" : path.StartsWith("/") ? path : "/" + path;
        }

        public static string EnsurePathEndsWithSlash(this string path)
        {
            return string.IsNullOrEmpty(path) ? "/" : path.EndsWith("/") ? path : path + "/";
        }
    }
}
