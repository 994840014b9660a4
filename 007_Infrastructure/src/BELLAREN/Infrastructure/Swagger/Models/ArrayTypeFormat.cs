/*
 * Array schema shape used by TypesBindings: an outer type plus an items entry that gives the
 * element's type and format.
 */
using System;

namespace BELLAREN.Infrastructure.Swagger.Models
{
    public class ArrayTypeFormat
    {
        public string type { get; set; } = String.Empty;
        public ArrayTypeItem items { get; set; } = new();
    }

    public class ArrayTypeItem
    {
        public string type { get; set; } = String.Empty;
        public string format { get; set; } = "string";
    }
}
