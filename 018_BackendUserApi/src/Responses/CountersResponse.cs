using System.Runtime.Serialization;

namespace Backend.UserApi.Responses
{
    /// <summary>
    /// Response for the counters endpoint.
    /// </summary>
    [DataContract]
    public class CountersResponse : BaseBackendResponse
    {
        /// <summary>
        /// Gets rx value - Download counter.
        /// </summary>
        [DataMember(Name = "rx")]
        public long Rx { get; internal set; }

        /// <summary>
        /// Gets tx value - Upload counter.
        /// </summary>
        [DataMember(Name = "tx")]
        public long Tx { get; internal set; }
    }
}
