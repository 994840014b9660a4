/*
 * Guard helpers that check an argument and throw when the check fails, and return true otherwise
 * so that a call can sit inside an expression. When a non-blank public message is given, a
 * SealException carrying that message is thrown in place of the argument exception.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using BELLAREN.Infrastructure.Exceptions;

namespace seal.QSealRole.Common
{
    public static class Ensure
    {
        public static bool Null(string argumentName, object argument, string publicMessage = null)
        {
            if (argument != null)
            {
                Throw<ArgumentException>(argumentName, publicMessage);
            }

            return true;
        }

        public static bool NotNull([NotNull] string argumentName, [NotNull] object argument,
            string publicMessage = null)
        {
            if (argument == null)
                Throw<ArgumentNullException>(argumentName, publicMessage);

            return true;
        }

        /// <summary>
        /// Builds the exception by reflection and passes argumentName as its only constructor
        /// argument, so TException needs a public constructor that takes a single string.
        /// </summary>
        private static void Throw<TException>(string argumentName, string publicMessage)
            where TException : Exception
        {
            if (!string.IsNullOrWhiteSpace(publicMessage))
            {
                // first message is used for public one
                throw new SealException(publicMessage);
            }

            throw (TException) Activator.CreateInstance(typeof(TException), argumentName);
        }
    }
    
    public class SealException : BusinessException
    {
        public SealException(string publicMessage) : base(publicMessage)
        {
        }
    }
}
