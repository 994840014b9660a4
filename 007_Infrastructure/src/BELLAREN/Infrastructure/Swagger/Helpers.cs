/*
 * Reads environment variables and resolves a service's HTTP URL through service discovery, as
 * extension methods that log failures to one shared logger instead of throwing. On a caught
 * exception, the string lookups return an empty string and the boolean lookup returns null.
 */
using System;
using System.Collections.Concurrent;
using BELLAREN.Infrastructure.Logging;
using BELLAREN.Infrastructure.Extensions;

namespace BELLAREN.Infrastructure.Swagger
{
    public static class Helpers
    {
        private static ILogger Log = LogManager.Get("Swagger Helpers");

        /// <summary>
        /// Returns null when the variable is unset, but string.Empty when the lookup throws, such
        /// as for a null name.
        /// </summary>
        public static string Enviroment(this string var)
        {
            try
            {
                return System.Environment.GetEnvironmentVariable(var);
            }
            catch (Exception ex)
            {
                Log.ErrorException($"GetEnvironmentVariable [{var ?? string.Empty}] {ex.Message} : ", ex);
                return string.Empty;
            }
        }

        public static bool? EnviromentBoolean(this string var)
        {
            try
            {
                var environment = System.Environment.GetEnvironmentVariable(var);

                // TryParse accepts "true" or "false" in any case, so an unset variable or text
                // such as "1" ends as null.
                if (Boolean.TryParse(environment, out var value))
                    return value;
            }
            catch (Exception ex)
            {
                Log.ErrorException($"GetEnvironmentVariable [{var ?? string.Empty}] {ex.Message} : ", ex);
            }

            return null;
        }

        public static string GetServiceDiscoveryUrl(this IServiceDiscovery var, string key)
        {
            try
            {
                // The null-conditional gives null when no descriptor matches the key, which
                // differs from the string.Empty returned on an exception.
                return var.GetServiceDescriptor(key)?.HttpUrl;
            }
            catch (Exception ex)
            {
                Log.Warn(ex, "GetServiceDiscoveryUrl {ServiceName}",key);
                return string.Empty;
            }
        }


    }
}
