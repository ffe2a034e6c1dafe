/*
 * Lenient Newtonsoft.Json converter for scalar values. It accepts every type and reads numbers,
 * strings and booleans by converting their invariant text. Null, blank or unconvertible input
 * returns a fallback, and other tokens go back to the serializer. Writing is plain serialization.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace EvlaTec.Core.Common.JsonConverters
{
    /// <summary>
    /// Reads numbers and enums sent as numbers or strings; null, empty or unparsable values become
    /// null or the type's default.
    /// </summary>
    public class DefaultTypeJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => true;

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            Type type = Nullable.GetUnderlyingType(objectType) ?? objectType;
            // Only non-nullable value types fall back to a zero value: int gives 0, while int? and
            // string give null.
            object fallback = type == objectType && type.IsValueType ? Activator.CreateInstance(type) : null;

            switch (reader.TokenType)
            {
                case JsonToken.Null:
                case JsonToken.Undefined:
                    return fallback;
                case JsonToken.Integer:
                case JsonToken.Float:
                case JsonToken.String:
                case JsonToken.Boolean:
                    try
                    {
                        // Using invariant text means a double 1.5 reads as "1.5" whatever the
                        // device culture is.
                        string text = Convert.ToString(reader.Value, CultureInfo.InvariantCulture);
                        if (string.IsNullOrWhiteSpace(text))
                        {
                            return fallback;
                        }

                        if (type.IsEnum)
                        {
                            // Numeric text becomes the enum value even when no member has that
                            // value. A name is matched ignoring case; an unknown name throws and
                            // so ends in the fallback.
                            return long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out long number)
                                ? Enum.ToObject(type, number)
                                : Enum.Parse(type, text, true);
                        }

                        // Integer types are parsed through decimal, so "12.0" gives 12 and "3.7"
                        // is rounded to 4. Text that is out of range or not numeric throws and
                        // gives the fallback.
                        return type == typeof(int) || type == typeof(long) || type == typeof(short)
                            ? Convert.ChangeType(decimal.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture)
                            : Convert.ChangeType(reader.Value, type, CultureInfo.InvariantCulture);
                    }
                    catch (Exception)
                    {
                        return fallback;
                    }
                default:
                    return serializer.Deserialize(reader, objectType);
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value);
        }
    }
}
