/*
 * Streams inspector callbacks into a Json.NET JsonWriter, writing the JSON as the object graph is
 * walked.
 */
using Foundation.Annotations;

using Newtonsoft.Json;

namespace Foundation.Common.Data {
    internal sealed class JsonBuilder: IObjectInspector {
        private readonly bool      _skipNullValues;
        private          string    _pendingKey;
        private readonly JsonWriter _writer;

        public JsonBuilder(JsonWriter writer): this(writer, false) { }

        public JsonBuilder(JsonWriter writer, bool skipNullValues) {
            _writer = Check.NotNull(writer, nameof(writer));
            _skipNullValues = skipNullValues;
        }

        private JsonWriter Writer {
            get { return _writer; }
        }

        /// <summary>
        /// The key is held until the next value or container start writes it, so a null value can
        /// be dropped together with its key.
        /// </summary>
        public void PropertyKey(string name) { _pendingKey = name; }

        public void StartObject() {
            PendKey();
            Writer.WriteStartObject();
        }

        public void EndObject() { Writer.WriteEndObject(); }

        public void StartArray() {
            PendKey();
            Writer.WriteStartArray();
        }

        public void EndArray() { Writer.WriteEndArray(); }

        public void Value(object item) {
            // With skipNullValues, a null value is skipped and its pending key discarded, so a
            // null property is left out entirely.
            if(_skipNullValues && item == null) {
                _pendingKey = null;

                return;
            }

            PendKey();
            Writer.WriteValue(item);
        }

        private void PendKey() {
            if(_pendingKey == null) return;
            Writer.WritePropertyName(_pendingKey);
            _pendingKey = null;
        }
    }
}
