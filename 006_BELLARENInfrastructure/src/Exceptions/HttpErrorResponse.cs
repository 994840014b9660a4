using System.Collections.Generic;
using System.Net;

namespace BELLAREN.Infrastructure.Exceptions
{
    /// <summary>
    /// The formatted error ready to be written to HTTP; ErrorId links it to the logged exception.
    /// </summary>
    public class HttpErrorResponse
    {
        public string Body { get; set; }

        public string ErrorId { get; set; }

        public HttpStatusCode StatusCode { get; set; }

        /// <summary>
        /// Oznaczenie czy wyjątek był już zalogowany.
        /// </summary>
        public bool SkipErrorLogging { get; set; }

        /// <summary>
        /// Headery
        /// </summary>
        public Dictionary<string, IEnumerable<string>> Headers { get; set; }
    }
}
