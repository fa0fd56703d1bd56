using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Foundation.ServiceDiscovery
{
    /// <summary>
    ///     • Identifies one version of a section: its id and the time it was published. A query sends
    ///       the metadata it holds, so the service can leave out the value when nothing changed.
    /// </summary>
    [Serializable]
    [DataContract]
    public sealed class SectionMetadata
    {
        /// <summary>
        ///     • The metadata of a section nothing is known of; compared by reference.
        /// </summary>
        public static readonly SectionMetadata Null = new SectionMetadata();

        [DataMember(Name = "Id")]
        [JsonProperty("Id")]
        public string Id { get; set; }

        [DataMember(Name = "Timestamp")]
        [JsonProperty("Timestamp")]
        public DateTimeOffset Timestamp { get; set; }

        public override string ToString() => $"{Id} ({Timestamp:O})";
    }

    /// <summary>
    ///     • Compares metadata by id and timestamp.
    /// </summary>
    internal sealed class SectionMetadataEqualityComparer : IEqualityComparer<SectionMetadata>
    {
        public static readonly SectionMetadataEqualityComparer Instance = new SectionMetadataEqualityComparer();

        public bool Equals(SectionMetadata? x, SectionMetadata? y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            if (x is null || y is null)
            {
                return false;
            }

            return string.Equals(x.Id, y.Id, StringComparison.Ordinal) && x.Timestamp == y.Timestamp;
        }

        public int GetHashCode(SectionMetadata obj) => (obj.Id is null ? 0 : StringComparer.Ordinal.GetHashCode(obj.Id)) * 397 ^ obj.Timestamp.GetHashCode();
    }
}
