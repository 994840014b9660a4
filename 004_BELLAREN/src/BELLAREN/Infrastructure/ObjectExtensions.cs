using System;
using Newtonsoft.Json;

namespace BELLAREN.Infrastructure
{
    /// <summary>
    /// Conversions of arbitrary objects: JSON text for logs, and conversion to another type.
    /// </summary>
    public static class ObjectExtensions
    {
        public static string Json(this object value) => JsonConvert.SerializeObject(value);

        public static T ToType<T>(this object value)
        {
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type.IsEnum)
            {
                return (T)(value is string text ? Enum.Parse(type, text, true) : Enum.ToObject(type, value));
            }

            return (T)Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
