/*
 * A serializable string key with value equality supplied by the record. None holds an empty Key,
 * while the public constructor and the implicit conversion from string both go through the
 * non-empty check.
 */
using System;
using System.Runtime.Serialization;
using Foundation.Annotations;

namespace Foundation.Sdk.Presentation.ViewModels.Tracking
{
    [Serializable]
    public sealed record TrackingKey : ISerializable
    {
        public string Key { get; }

        public static readonly TrackingKey None = new();

        private TrackingKey()
        {
            Key = string.Empty;
        }

        public TrackingKey(string key)
        {
            Check.NotEmpty(key, nameof(key));

            Key = key;
        }

        private TrackingKey(SerializationInfo serializationInfo, StreamingContext streamingContext)
        {
            // A null stored value falls back to the empty key, which is the same value None
            // carries.
            Key = serializationInfo.GetString(nameof(Key)) ?? string.Empty;
        }

        public static implicit operator TrackingKey(string key) => new(key);

        public override string ToString()
        {
            return Key;
        }

        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(nameof(Key), Key);
        }
    }
}
