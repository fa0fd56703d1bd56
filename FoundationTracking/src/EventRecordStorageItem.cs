using System.Runtime.Serialization;
using Foundation.Annotations;
using Newtonsoft.Json;

namespace Foundation.Tracking
{
    /// <summary>
    /// An <see cref="EventRecord"/> as it is kept in storage until it is sent.
    /// </summary>
    [DataContract]
    public sealed class EventRecordStorageItem
    {
        [JsonConstructor]
        public EventRecordStorageItem(byte[] data, long createdAtInUnixTimeMs)
        {
            Data = Check.NotNull(data, nameof(data));
            CreatedAtInUnixTimeMs = createdAtInUnixTimeMs;
        }

        [DataMember]
        [JsonProperty("data")]
        public byte[] Data { get; private set; }

        [DataMember]
        [JsonProperty("createdAtInUnixTimeMs")]
        public long CreatedAtInUnixTimeMs { get; private set; }
    }
}
