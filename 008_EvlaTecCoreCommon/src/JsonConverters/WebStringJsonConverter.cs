/*
 * Newtonsoft.Json converter for string properties. It URL-decodes each value it reads and
 * URL-encodes each value it writes, and a JSON null is read as null.
 */
using System;
using System.Net;
using Newtonsoft.Json;

namespace EvlaTec.Core.Common.JsonConverters
{
    /// <summary>
    /// Texts the web API sends URL-encoded: decoded on read, encoded on write.
    /// </summary>
    public class WebStringJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => objectType == typeof(string);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // UrlDecode also turns a plus sign into a space, so "a+b%21" reads as "a b!".
            return reader.TokenType == JsonToken.Null ? null : WebUtility.UrlDecode(Convert.ToString(reader.Value));
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(WebUtility.UrlEncode((string)value));
        }
    }
}
