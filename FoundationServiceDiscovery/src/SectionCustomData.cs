/*
 * Holds named values for a section in a dictionary, which .NET serialization writes and reads as
 * the single entry "data". Setting a key overwrites any earlier value, and lookups use the Try
 * pattern.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using Foundation.Common.Serialization;

namespace Foundation.ServiceDiscovery
{
    [Serializable]
    [KnownType(typeof(Dictionary<string, object>))]
    public sealed record SectionCustomData : ISerializable
    {
        /// <summary>
        /// Record equality and with-copies use this reference. Two instances are equal only when
        /// they share one dictionary, and a copy shares its entries with the original.
        /// </summary>
        private readonly Dictionary<string, object> _data;

        /// <inheritdoc />
        public SectionCustomData()
        {
            _data = new Dictionary<string, object>();
        }

        private SectionCustomData(SerializationInfo serializationInfo, StreamingContext streamingContext)
        {
            _data = (Dictionary<string, object>) serializationInfo.GetValue("data", typeof(Dictionary<string, object>));
        }

        public void SetCustomData(string key, object value)
        {
            _data[key] = value;
        }

        public bool TryGetCustomData(string key, out object value)
        {
            return _data.TryGetValue(key, out value);
        }

        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
           info.AddValue("data", _data, typeof(Dictionary<string, object>));
        }

        public override string ToString()
        {
            return ObjectFormatter.FormatToJson(_data);
        }

        private bool PrintMembers(StringBuilder builder)
        {
            // Returning false leaves the record's generated member list empty; the ToString above
            // prints the dictionary as JSON instead.
            return false;
        }
    }
}
