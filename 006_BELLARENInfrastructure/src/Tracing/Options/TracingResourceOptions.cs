/*
 * Keeps resource attributes in a dictionary that starts empty, so entries can be added directly.
 */
using System.Collections.Generic;

namespace BELLAREN.Infrastructure.Tracing.Options
{
    public class TracingResourceOptions
    {
        public Dictionary<string, object> Attributes { get; set; } = new Dictionary<string, object>();
    }
}
