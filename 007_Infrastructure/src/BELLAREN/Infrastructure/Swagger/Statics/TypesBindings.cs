/*
 * Lookup tables that map CLR types to Swagger 2.0 type and format pairs. One table is for scalar
 * values; the other is for arrays whose elements are of the key type. Each nullable type has the
 * same entry as its underlying type, so a property type such as int? can be looked up directly
 * without unwrapping Nullable first. Any type that is not listed, such as decimal, Guid, an enum
 * or a model class, has no entry. For such a type the indexer throws KeyNotFoundException and
 * TryGetValue returns false, so callers must handle those types before or instead of a lookup
 * here.
 */
using System.Collections.Generic;
using BELLAREN.Infrastructure.Swagger.Models;

namespace BELLAREN.Infrastructure.Swagger.Statics
{
    public static class TypesBindings
    {
        /// <summary>
        /// These fields and their TypeFormat values are public, static and mutable, so every caller
        /// shares the same instances, and a change to one entry is visible everywhere. Note that
        /// byte maps to type string with format byte, which is the Swagger form for base64 data,
        /// and not to integer.
        /// </summary>
        public static Dictionary<System.Type, TypeFormat> BindingsDictionary = new Dictionary<System.Type, TypeFormat>()
        {
            { typeof(float), new TypeFormat{ type = "number", format = "float"}},
            { typeof(float?), new TypeFormat{ type = "number", format = "float"}},
            { typeof(double), new TypeFormat{ type = "number", format = "double" } },
            { typeof(double?), new TypeFormat{ type = "number", format="double" } },
            { typeof(int), new TypeFormat{ type = "integer", format="int32" } },
            { typeof(int?), new TypeFormat{ type = "integer", format="int32" } },
            { typeof(long), new TypeFormat{ type="integer", format="int64" } },
            { typeof(long?), new TypeFormat{ type="integer", format="int64" } },
            { typeof(short), new TypeFormat{ type="integer", format="int16"}},
            { typeof(short?), new TypeFormat{ type="integer", format="int16"}},
            { typeof(string), new TypeFormat{ type="string", format="string"}},
            { typeof(System.DateTime), new TypeFormat{ type="string", format="date-time"}},
            { typeof(System.DateTime?), new TypeFormat{ type="string", format="date-time"}},
            { typeof(byte), new TypeFormat{ type="string", format="byte"}},
            { typeof(byte?), new TypeFormat{ type="string", format="byte"}},
            { typeof(bool), new TypeFormat{ type="boolean", format="boolean"}},
            { typeof(bool?), new TypeFormat{ type="boolean", format="boolean"}},
            { typeof(object), new TypeFormat{ type="object", format="object"}},
        };

        /// <summary>
        /// Keys are element types. For example, typeof(int) gives type "array" with items of type
        /// "integer" and format "int32". A lookup with typeof(int[]) or typeof(List&lt;int&gt;)
        /// misses, so the element type has to be extracted first. Every entry sets the item format
        /// explicitly, so ArrayTypeItem's default format never applies here.
        /// </summary>
        public static Dictionary<System.Type, ArrayTypeFormat> ArrrayBindingsDictionary = new Dictionary<System.Type, ArrayTypeFormat>()
        {
            { typeof(float), new ArrayTypeFormat{ type = "array", items = new ArrayTypeItem{format = "float", type = "number"}}},
            { typeof(float?), new ArrayTypeFormat{ type = "array", items = new ArrayTypeItem{format = "float", type = "number"}}},
            { typeof(double), new ArrayTypeFormat{ type = "array", items = new ArrayTypeItem{format = "double", type = "number" } } },
            { typeof(double?), new ArrayTypeFormat{ type = "array", items = new ArrayTypeItem{format = "double", type = "number" } } },
            { typeof(int), new ArrayTypeFormat{ type = "array", items = new ArrayTypeItem{format = "int32", type = "integer" } } },
            { typeof(int?), new ArrayTypeFormat{ type = "array", items = new ArrayTypeItem{format = "int32", type = "integer" } } },
            { typeof(long), new ArrayTypeFormat{ type = "array", items = new ArrayTypeItem{format="int64", type="integer" } } },
            { typeof(long?), new ArrayTypeFormat{ type = "array", items = new ArrayTypeItem{format="int64", type="integer" } } },
            { typeof(short), new ArrayTypeFormat{ type = "array", items = new ArrayTypeItem{format="int16", type="integer"}}},
            { typeof(short?), new ArrayTypeFormat{ type = "array", items = new ArrayTypeItem{format="int16", type="integer"}}},
            { typeof(string), new ArrayTypeFormat { type = "array", items = new ArrayTypeItem{format="string", type="string"}}},
            { typeof(System.DateTime), new ArrayTypeFormat{ type = "array", items = new ArrayTypeItem{format="date-time", type="string"}}},
            { typeof(System.DateTime?), new ArrayTypeFormat{ type = "array", items = new ArrayTypeItem{format="date-time", type="string"}}},
            { typeof(byte), new ArrayTypeFormat{ type = "array", items = new ArrayTypeItem{format="byte", type="string"}}},
            { typeof(byte?), new ArrayTypeFormat{ type = "array", items = new ArrayTypeItem{format="byte", type="string"}}},
            { typeof(bool), new ArrayTypeFormat{ type = "array", items = new ArrayTypeItem{format="boolean", type="boolean"}}},
            { typeof(bool?), new ArrayTypeFormat{ type = "array", items = new ArrayTypeItem{format="boolean", type="boolean"}}},
            { typeof(object), new ArrayTypeFormat{ type = "array", items = new ArrayTypeItem{format="object", type="object"}}},
        };
    }
}
