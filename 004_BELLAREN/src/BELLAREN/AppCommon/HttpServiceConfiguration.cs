/*
 * Holds one named HTTP service entry: a settable name and its HTTP URL string.
 */
using BELLAREN.Infrastructure.Commands;
#pragma warning disable CS1591

namespace BELLAREN.AppCommon;

public class HttpServiceConfiguration
{
    public string Name { get; set; }
    public string HttpUrl { get; set; }
}
