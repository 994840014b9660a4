/*
 * Plain Exception subclass for configuration errors; unlike the AppException types it has no
 * ErrorId, and each constructor requires a message.
 */
using System;

namespace BELLAREN.Infrastructure.Configuration
{
    public class InvalidConfigurationException : Exception
    {
        public InvalidConfigurationException(string message)
            : base(message)
        {
        }

        public InvalidConfigurationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
