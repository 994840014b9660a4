/*
 * Abstract application exception that gives each instance an ErrorId, by default a new GUID in "N"
 * format: 32 hex digits without dashes.
 */
using System;

namespace BELLAREN.Infrastructure.Exceptions
{
    public abstract class AppException : Exception
    {
        public string ErrorId { get; set; } = Guid.NewGuid().ToString("N");

        protected AppException()
        {
        }

        protected AppException(string message)
            : base(message)
        {
        }

        protected AppException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Serialization path: overwrites the generated ErrorId with the stored one, so the id
        /// survives a round trip.
        /// </summary>
        [SerializationConstructor]
        protected AppException(string message, Exception innerException, string errorId)
            : base(message, innerException)
        {
            ErrorId = errorId;
        }
    }
}
