/*
 * Type and format pair for a scalar schema; both values default to empty.
 */
using System;

namespace BELLAREN.Infrastructure.Swagger.Models
{
    public class TypeFormat
    {
        public string type { get; set; } = String.Empty;
        public string format { get; set; } = String.Empty;
    }
}
