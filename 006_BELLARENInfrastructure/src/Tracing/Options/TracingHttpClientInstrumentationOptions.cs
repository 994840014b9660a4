/*
 * HTTP client tracing options: RecordRequests defaults to true, RecordException to false, and both
 * domain sets start null rather than empty.
 */
using System.Collections.Generic;

namespace BELLAREN.Infrastructure.Tracing.Options
{
    public class TracingHttpClientInstrumentationOptions
    {
        public bool RecordRequests { get; set; } = true;

        public HashSet<string> IncludeDomains { get; set; }

        public HashSet<string> ExcludeDomains { get; set; }

        public bool RecordException { get; set; }
    }
}
