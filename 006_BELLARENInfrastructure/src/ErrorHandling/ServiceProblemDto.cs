/*
 * Problem DTO types: ServiceProblemDto adds optional exception details to ApplicationProblemDto,
 * and ExceptionDetailsDto groups an exception's raw text, message, type, stack trace and exception
 * text as strings.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace BELLAREN.Infrastructure.ErrorHandling
{
    [ExcludeFromCodeCoverage]
    public class ServiceProblemDto : ApplicationProblemDto
    {
        [DataMember]
        public ExceptionDetailsDto ExceptionDetails { get; set; }
    }

    [ExcludeFromCodeCoverage]
    [DataContract]
    public class ExceptionDetailsDto
    {
        [DataMember]
        public string Raw { get; set; }

        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public string Type { get; set; }

        [DataMember]
        public string StackTrace { get; set; }

        [DataMember]
        public string Exception { get; set; }
    }
}
