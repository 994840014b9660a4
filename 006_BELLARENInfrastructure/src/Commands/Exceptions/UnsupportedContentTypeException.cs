/*
 * Command-builder error that reports HTTP 415 Unsupported Media Type through IHttpException;
 * HttpCode is a constant for every instance.
 */
using BELLAREN.Infrastructure.Exceptions;
using System;
using System.Net;

namespace BELLAREN.Infrastructure.Commands.Exceptions
{
    public class UnsupportedContentTypeException : CommandBuilderException, IHttpException
    {
        public HttpStatusCode? HttpCode => HttpStatusCode.UnsupportedMediaType;

        public UnsupportedContentTypeException()
        {
        }

        /// <summary>
        /// Rebuilds the message, inner exception and error id; the status code needs no stored
        /// state because it is constant.
        /// </summary>
        [SerializationConstructor]
        protected UnsupportedContentTypeException(string message, Exception innerException, string errorId)
            : base(message, innerException, errorId)
        {
        }
    }
}
