/*
 * Exception type for failures while parsing gateway errors; each constructor passes its arguments
 * straight to CommandGatewayException and adds no state of its own.
 */
using BELLAREN.Infrastructure.Exceptions;
using System;

namespace BELLAREN.Infrastructure.CommandGateway
{
    [Serializable]
    public class CommandGatewayErrorParsingException : CommandGatewayException
    {
        public CommandGatewayErrorParsingException()
            : base()
        {
        }

        /// <summary>
        /// rawData carries the unparsed payload; errorId is passed by name, so it binds to the base
        /// constructor's errorId parameter whatever its position.
        /// </summary>
        public CommandGatewayErrorParsingException(string message, string rawData, string details = null, string errorId = null)
            : base(message, rawData, details, errorId: errorId)
        {
        }

        /// <summary>
        /// Marked with SerializationConstructor; its argument order matches the base's
        /// five-argument constructor.
        /// </summary>
        [SerializationConstructor]
        protected CommandGatewayErrorParsingException(string message, Exception innerException, string errorId, string rawData, string details)
            : base(message, innerException, errorId, rawData, details)
        {
        }
    }
}
