/*
 * Abstract base for errors raised while writing command results, extending AppException.
 */
using BELLAREN.Infrastructure.Exceptions;
using System;


namespace BELLAREN.Infrastructure.Commands.Exceptions
{
    public abstract class CommandResultWriterException : AppException
    {
        protected CommandResultWriterException()
        {
        }

        /// <summary>
        /// Serialization path: stores the given errorId in place of the new GUID that AppException
        /// assigns at construction.
        /// </summary>
        [SerializationConstructor]
        protected CommandResultWriterException(string message, Exception innerException, string errorId)
            : base(message, innerException)
        {
            ErrorId = errorId;
        }
    }
}
