/*
 * Abstract data-contract shape of an RFC 7807 problem details body, with instance, status, type,
 * title and detail.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace BELLAREN.Infrastructure.ErrorHandling;

/// <summary>
/// Rfc7807/RFC 9457
/// </summary>
/// <remarks>
/// http://www.ietf.org/rfc/rfc7807.txt
/// </remarks>
[ExcludeFromCodeCoverage]
[DataContract]
public abstract class ProblemDetailsDto
{
    [DataMember]
    public string Instance { get; set; }

    [DataMember]
    public int Status { get; set; }

    [DataMember]
    public string Type { get; set; }

    [DataMember]
    public string Title { get; set; }

    [DataMember]
    public string Detail { get; set; }

    /// <summary>
    /// System.Text.Json collects JSON members that match no property into this dictionary on read,
    /// and writes its entries as top-level members on write; it is virtual so subclasses can
    /// override it.
    /// </summary>
    [JsonExtensionData]
    public virtual IDictionary<string, object> Extensions { get; set; }
}
