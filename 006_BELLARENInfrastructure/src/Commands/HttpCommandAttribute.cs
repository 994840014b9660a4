using System;

namespace BELLAREN.Infrastructure.Commands
{
    /// <summary>
    /// Dla komend z tym atrybutem serwer będzie obsługiwał wywołania http
    /// </summary>
    public class HttpCommandAttribute : Attribute
    {
        public string Route { get; }

        /// <summary>
        /// The route is stored exactly as given, with no validation.
        /// </summary>
        public HttpCommandAttribute(string route)
        {
            Route = route;
        }
    }
}
