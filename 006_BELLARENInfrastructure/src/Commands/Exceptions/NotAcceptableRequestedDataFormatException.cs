/*
 * Result-writer error that reports HTTP 406 Not Acceptable through IHttpException; HttpCode is a
 * constant and cannot vary per instance.
 */
using BELLAREN.Infrastructure.Exceptions;
using System;
using System.Net;

namespace BELLAREN.Infrastructure.Commands.Exceptions
{
    public class NotAcceptableRequestedDataFormatException : CommandResultWriterException, IHttpException
    {
        public HttpStatusCode? HttpCode => HttpStatusCode.NotAcceptable;

        public NotAcceptableRequestedDataFormatException()
        {
        }

        /// <summary>
        /// Rebuilds the message, inner exception and error id; the status code needs no stored
        /// state because it is constant.
        /// </summary>
        [SerializationConstructor]
        protected NotAcceptableRequestedDataFormatException(string message, Exception innerException, string errorId)
            : base(message, innerException, errorId)
        {
        }
    }
}
