/*
 * Abstract problem-details DTO that adds an ErrorId data member to the inherited fields.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace BELLAREN.Infrastructure.ErrorHandling
{
    [ExcludeFromCodeCoverage]
    [DataContract]
    public abstract class ApplicationProblemDto : ProblemDetailsDto
    {
        [DataMember]
        public string ErrorId { get; set; }
    }
}
