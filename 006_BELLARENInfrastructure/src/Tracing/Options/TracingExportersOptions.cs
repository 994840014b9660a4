/*
 * Exporter settings that default to no enabled exporters and a new OTLP options object, so neither
 * starts null.
 */
using System;

namespace BELLAREN.Infrastructure.Tracing.Options
{
    public class TracingExportersOptions
    {
        public TracingExportersTypes[] Enabled { get; set; } = Array.Empty<TracingExportersTypes>();

        public TracingOtlpExporterOptions Otlp { get; set; } = new TracingOtlpExporterOptions();
    }
}
