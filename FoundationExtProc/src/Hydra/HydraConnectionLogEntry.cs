using System.Net;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Foundation.ExtProc.Hydra
{
    /// <summary>
    /// A connection log entry as the tunnel writes it in JSON.
    /// </summary>
    [DataContract]
    public sealed class HydraConnectionLogEntry : IConnectionLogEntry
    {
        /// <summary>
        /// Each property carries both DataContract and Newtonsoft names, so either serializer reads
        /// the same keys.
        /// </summary>
        [DataMember(Name = "host")]
        [JsonProperty("host")]
        public string Host { get; set; }

        [DataMember(Name = "ip")]
        [JsonProperty("ip")]
        public string IP { get; set; }

        [IgnoreDataMember]
        [JsonIgnore]
        public IPAddress Address => IPAddress.TryParse(IP, out var address) ? address : IPAddress.Any;

        [DataMember(Name = "port")]
        [JsonProperty("port")]
        public int Port { get; set; }

        [DataMember(Name = "state")]
        [JsonProperty("state")]
        public ConnectionStateCode StateCode { get; set; }

        [DataMember(Name = "error")]
        [JsonProperty("error")]
        public int ErrorCode { get; set; }

        [DataMember(Name = "duration")]
        [JsonProperty("duration")]
        public long Duration { get; set; }

        [DataMember(Name = "route")]
        [JsonProperty("route")]
        public string Route { get; set; }

        [DataMember(Name = "sni")]
        [JsonProperty("sni")]
        public string Sni { get; set; }
    }
}
