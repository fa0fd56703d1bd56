using System;
using Newtonsoft.Json;

namespace Foundation.Tracking.Declarative
{
    /// <summary>
    /// Writes points in time as Unix milliseconds and durations as whole milliseconds, and reads
    /// them back.
    /// </summary>
    public sealed class UnixTimeConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            var type = Nullable.GetUnderlyingType(objectType) ?? objectType;
            return type == typeof(DateTimeOffset) || type == typeof(DateTime) || type == typeof(TimeSpan);
        }

        public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
        {
            switch (value)
            {
                case null:
                    writer.WriteNull();
                    break;
                case DateTimeOffset time:
                    writer.WriteValue(time.ToUnixTimeMilliseconds());
                    break;
                case DateTime time:
                    // A DateTime of unspecified kind is treated as local time by ToUniversalTime.
                    writer.WriteValue(new DateTimeOffset(time.ToUniversalTime()).ToUnixTimeMilliseconds());
                    break;
                case TimeSpan duration:
                    // Truncates toward zero: 1.9 ms writes 1, -1.9 ms writes -1.
                    writer.WriteValue((long)duration.TotalMilliseconds);
                    break;
                default:
                    throw new JsonSerializationException($"Cannot write {value.GetType()} as Unix time.");
            }
        }

        public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                // Returns null even when the target type is not nullable.
                return null;
            }

            // A fractional token is rounded to the nearest integer, so 1.5 reads as 2.
            var milliseconds = Convert.ToInt64(reader.Value, System.Globalization.CultureInfo.InvariantCulture);
            var type = Nullable.GetUnderlyingType(objectType) ?? objectType;

            if (type == typeof(TimeSpan))
            {
                return TimeSpan.FromMilliseconds(milliseconds);
            }

            var time = DateTimeOffset.FromUnixTimeMilliseconds(milliseconds);
            // A DateTime comes back with Kind Utc, even if it was written from local time.
            return type == typeof(DateTime) ? time.UtcDateTime : time;
        }
    }
}
