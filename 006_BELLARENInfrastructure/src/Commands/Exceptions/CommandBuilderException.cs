/*
 * Abstract base for errors raised while building commands, extending AppException.
 */
using BELLAREN.Infrastructure.Exceptions;
using System;

namespace BELLAREN.Infrastructure.Commands.Exceptions
{
    public abstract class CommandBuilderException : AppException
    {
        protected CommandBuilderException()
        {
        }

        /// <summary>
        /// Serialization path: stores the given errorId in place of the new GUID that AppException
        /// assigns at construction.
        /// </summary>
        [SerializationConstructor]
        protected CommandBuilderException(string message, Exception innerException, string errorId)
            : base(message, innerException)
        {
            ErrorId = errorId;
        }
    }
}
