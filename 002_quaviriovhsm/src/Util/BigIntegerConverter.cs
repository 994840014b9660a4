/*
 * JSON converter that keeps System.Numerics.BigInteger values as bare JSON numbers of any size. It
 * parses and formats with the invariant culture, so no digits are lost to the ranges of long or
 * double.
 */
using System;
using System.Globalization;
using System.Numerics;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace quavirio.vhsm.Util
{
    public class BigIntegerConverter : JsonConverter<BigInteger>
    {

        public override BigInteger Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // Quoted strings and all other token types are rejected.
            if (reader.TokenType != JsonTokenType.Number)
                throw new JsonException(string.Format("Found token {0} but expected token {1}", reader.TokenType, JsonTokenType.Number));
            using (var doc = JsonDocument.ParseValue(ref reader))
            {
                JsonElement root = doc.RootElement;

                return BigInteger.Parse(root.GetRawText(), NumberFormatInfo.InvariantInfo);
            }
        }

        public override void Write(Utf8JsonWriter writer, BigInteger value, JsonSerializerOptions options)
        {
            string intAsString = value.ToString(NumberFormatInfo.InvariantInfo);
            // Parsing the digits into a JsonDocument lets them be written as a raw number rather
            // than as a string.
            using (JsonDocument doc = JsonDocument.Parse(intAsString))
                doc.WriteTo(writer);
        }
    }
}
