using System;

namespace BELLAREN.Infrastructure.Extensions
{
    /// <summary>
    /// Exceptions for the caller to throw.
    /// </summary>
    public static class Ex
    {
        public static ArgumentException Argument(string paramName, string message)
        {
            return new ArgumentException(message, paramName);
        }
    }
}
