/*
 * Holds one named service entry, pairing a settable name with an HTTP service string.
 */
using BELLAREN.Infrastructure.Commands;
#pragma warning disable CS1591

namespace BELLAREN.AppCommon;

public class ServiceConfiguration
{
    public string Name { get; set; }
    public string HttpService { get; set; }
}
