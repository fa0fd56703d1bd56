using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Foundation.Annotations;

namespace Foundation.Installer.Common.Tracking
{
    /// <summary>
    /// Solves the problem with missing key/value pairs parsing.
    /// </summary>
    /// <see cref="http://stackoverflow.com/a/8153668"/>
    internal class DictionaryFromJsonConverter : CustomCreationConverter<IDictionary<string, object>>
    {
        /// <summary>
        /// Detects an array made only of {"key":..,"value":..} objects and turns it into pairs. The
        /// reader's array is consumed either way.
        /// </summary>
        private static bool TryExtractPairCollection(JsonReader reader, JsonSerializer serializer, [NotNullWhen(true)] out ICollection<KeyValuePair<string, object?>>? collection)
        {
            collection = null;

            var token = JToken.Load(reader);
            // One element without both keys rejects the whole array. An empty array passes,
            // because All is true for no elements.
            if (!token.All(MatchKeyValuePair))
            {
                return false;
            }

            // Any KeyValuePair serializer settings apply here; each object is read through its own
            // reader.
            var keyValuePairs = token.OfType<JObject>()
                                     .Select(jsonObject => serializer.Deserialize<KeyValuePair<string, object?>>(jsonObject.CreateReader()))
                                     .ToList();

            // we have KVP structure as an array property of anonymous items, so we
            // should return it right now
            collection = keyValuePairs;

            // Keys are compared ignoring case, so "A" and "a" count as duplicates and keep the
            // list form.
            var duplicateKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // Stops at the first duplicate, so any key repeated with different casing keeps the
            // list form, which the dictionary below could not hold.
            if (keyValuePairs.All(pair => duplicateKeys.Add(pair.Key)))
            {
                // if there is no duplicate keys, we should convert it to dictionary
                collection = keyValuePairs.ToDictionary(pair => pair.Key, pair => pair.Value);
            }

            return true;

            bool MatchKeyValuePair(JToken token)
            {
                if (token.Type == JTokenType.Object
                    && token is JObject tokenObject
                    && tokenObject.ContainsKey("key")
                    && tokenObject.ContainsKey("value"))
                {
                    return true;
                }
                return false;
            }
        }

        #region Overrides of CustomCreationConverter<IDictionary<string,object>>

        /// <summary>
        /// Creates an object/instance which the <c>JSON</c> will be deserialized to.
        /// </summary>
        /// <param name="objectType">The <see cref="Type"/> of the object being deserialized.</param>
        /// <returns>An object/instance which the <c>JSON</c> will be deserialized to.</returns>
        public override IDictionary<string, object> Create(Type objectType)
        {
            Check.NotNull(objectType, nameof(objectType));

            // Concrete requested types are created as is. Interfaces and object fall back to
            // Dictionary<string, object>.
            if (!objectType.IsInterface && objectType != typeof(object))
            {// if the type can be created, then we should create it
                return (IDictionary<string, object>) Activator.CreateInstance(objectType);
            }

            IDictionary <string, object> dictionary = new Dictionary<string, object>();
            return dictionary;
        }

        /// <summary>
        /// Determines whether this instance can convert the specified object type.
        /// </summary>
        /// <param name="objectType">Type of the object.</param>
        /// <returns>
        /// <see langword="true" /> if this instance can convert the specified object type; otherwise, <see langword="false" />
        /// </returns>
        public override bool CanConvert(Type objectType)
            => objectType == typeof(object) || base.CanConvert(objectType);

        /// <summary>
        /// Reads the JSON representation of the object.
        /// </summary>
        /// <param name="reader">The <see cref="JsonReader" /> to read from.</param>
        /// <param name="objectType">Type of the object.</param>
        /// <param name="existingValue">The existing value of object being read.</param>
        /// <param name="serializer">The calling serializer.</param>
        /// <returns>
        /// The object value.
        /// </returns>
        public override object ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
        {
            switch (reader.TokenType)
            {
                case JsonToken.StartObject:
                    // JSON objects become dictionaries through CustomCreationConverter.
                    return base.ReadJson(reader, objectType, existingValue, serializer);
                case JsonToken.StartArray:
                    var arrayToken = JToken.Load(reader);
                    if (TryExtractPairCollection(arrayToken.CreateReader(), serializer, out var collection))
                    {
                        return collection;
                    }
                    // For an array that is not a pair list, the array has already been read into a
                    // token, so it is deserialized from that token.
                    return serializer.Deserialize(arrayToken.CreateReader());
            }

            // Every other token is read by the serializer, so primitive values stay as they are.
            return serializer.Deserialize(reader);
        }

        #endregion
    }
}
