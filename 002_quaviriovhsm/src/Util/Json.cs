using System.Text.Json;
using System.Text.Json.Serialization;

namespace quavirio.vhsm.Util
{
    public class Json
    {


        /// <summary>
        /// Serializuj objecktfaz JSon to napisu. W domyslej skali nie 
        /// ttowrzy napisu czytelnego dla czowieka. jezeli pretty bedie true
        /// to zwrac e je akjo czltlniej forme 
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="t"></param>
        /// <returns></returns>
        public static string Serialize<T>(T t, bool pretty = false)
        {
            // Options are built anew on every call; null values are left out of the output and
            // read-only members are skipped.
            JsonSerializerOptions OPTIONS = new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true,
                IgnoreReadOnlyFields = true,
                IgnoreReadOnlyProperties = true,
                DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
                WriteIndented = pretty
            };
            OPTIONS.Converters.Add(new BigIntegerConverter());
            return (JsonSerializer.Serialize<T>(t, OPTIONS));
        }

        public static T Deserialize<T>(string json)
        {
            // Case-insensitive so that property names written in any casing can be read back.
            JsonSerializerOptions OPTIONS = new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true,
                DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
            };
            OPTIONS.Converters.Add(new BigIntegerConverter());
            return JsonSerializer.Deserialize<T>(json, OPTIONS);
        }

    }
}
