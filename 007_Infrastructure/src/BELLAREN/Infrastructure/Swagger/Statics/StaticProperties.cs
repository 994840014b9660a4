/*
 * Constants for building Swagger 2.0 documents: the default API version and schemes, media types,
 * standard response descriptions, the changelog entry and the key names used inside schema and
 * parameter objects.
 */
using static BELLAREN.Infrastructure.Swagger.Statics.StaticProperties.Values;

namespace BELLAREN.Infrastructure.Swagger.Statics
{
    public static class StaticProperties
    {
        public static class Values
        {
            public const string ApiVersiondefault = "1.0.0";
            public const string Body = "body";
            public const string Object = "object";
            /// <summary>
            /// An array cannot be const, so this field is static readonly. The reference is fixed,
            /// but its elements can still be assigned.
            /// </summary>
            public static readonly string[] DefaultSchema = { "http", "https" };

            public const string SwaggerVersion = "2.0";
            public const string ApiName = "Api";
            /// <summary>
            /// Description for the changelog entry at ChangelogPath, which is the same /changelog
            /// route that SwaggerMiddleware serves.
            /// </summary>
            public const string ChangelogDescription = "Wykaz zmian API";
            public const string ChangelogPath = "/changelog";
        }

        public static class Comments
        {
            public const string ValidInput = "Operation completed successfully";
            public const string InvalidInput = "Invalid input";
        }

        public static class Consumes
        {
            public const string ApplicationJson = "application/json";
        }

        public static class Produces
        {
            public const string ApplicationJson = "application/json";
        }

        public static class Types
        {
            public const string defaultValue = "default";

            public const string RefType = "$ref";
            public const string Schema = "schema";
            public const string Description = "description";
            public const string Name = "name";
            public const string In = "in";
            public const string Required = "required";

            /// <summary>
            /// Schema key names; the type and format values they carry match the pairs in
            /// TypesBindings, for example integer with int32.
            /// </summary>
            public const string type = "type";
            public const string StringType = "string";
            public const string Format = "format";
            public const string Integer = "integer";
            public const string Integer32 = "int32";
            public const string Enum = "enum";

            public const string Items = "items";
            public const string Array = "array";
        }

        /// <summary>
        /// A model name is appended to this prefix to form a $ref value, so "#/definitions/" plus
        /// "Customer" gives "#/definitions/Customer".
        /// </summary>
        public const string Definitions = "#/definitions/";
    }
}
