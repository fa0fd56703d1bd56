using System;
using System.ComponentModel;
using System.Globalization;
using Newtonsoft.Json;

namespace Foundation.Common.Serialization.Json
{
    /// <summary>
    /// Writes a value as its invariant text (<see cref="object.ToString"/>) and reads it back through
    /// the type's converter.
    /// </summary>
    public sealed class ToStringConverter : JsonConverter
    {
        /// <summary>
        /// Any type this converter is attached to must have a TypeDescriptor converter that reads
        /// back the text written here.
        /// </summary>
        public override bool CanConvert(Type objectType) => true;

        public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }

            // Invariant culture keeps numbers and dates independent of the machine's culture. For
            // example, 1.5 is written as "1.5", never "1,5".
            writer.WriteValue(Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            // The token may be a JSON number or a string, so it is turned into invariant text
            // first.
            var text = Convert.ToString(reader.Value, CultureInfo.InvariantCulture);
            // For Nullable<T> the converter of T is used. A null token has already returned.
            var type = Nullable.GetUnderlyingType(objectType) ?? objectType;
            return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
        }
    }
}
