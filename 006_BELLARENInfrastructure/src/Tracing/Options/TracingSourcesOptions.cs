/*
 * Trace source settings whose enabled list starts empty and whose ASP.NET Core, HTTP client and EF
 * Core sections are created up front, so nested flags can be set directly.
 */
using System;

namespace BELLAREN.Infrastructure.Tracing.Options
{
    public class TracingSourcesOptions
    {
        public TracingSourceTypes[] Enabled { get; set; } = Array.Empty<TracingSourceTypes>();

        public TracingAspNetCoreInstrumentationOptions AspNetCore { get; set; } = new TracingAspNetCoreInstrumentationOptions();

        public TracingHttpClientInstrumentationOptions HttpClient { get; set; } = new TracingHttpClientInstrumentationOptions();

        public TracingEfCoreInstrumentationOptions EfCore { get; set; } = new TracingEfCoreInstrumentationOptions();
    }
}
