/*
 * ASP.NET Core tracing options; requests are recorded unless RecordRequests is set to false.
 */
namespace BELLAREN.Infrastructure.Tracing.Options
{
    public class TracingAspNetCoreInstrumentationOptions
    {
        public bool RecordRequests { get; set; } = true;
    }
}
