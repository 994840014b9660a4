/*
 * Serializable message carrying an unhandled exception's identifier, message text and stack trace
 * as data-contract members, on top of the shared message base type.
 */
using System;
using System.Runtime.Serialization;
using BELLAREN.Infrastructure.Messaging;

namespace BELLAREN.Infrastructure.AspNetCore.Modules
{
    [DataContract]
    public class UnhandledExceptionMessageDto : MessageBaseDto
    {
        [DataMember]
        public String ExceptionId { get; set; }
        [DataMember]
        public String ExceptionMessage { get; set; }
        [DataMember]
        public String ExceptionStack { get; set; }
    }
}
