/*
 * Reports traffic figures read as 64-bit values from the traffic_start, traffic_limit,
 * traffic_used and traffic_remaining keys. Each one stays zero when its key is absent from the
 * payload.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Backend.UserApi.Responses {
    [DataContract]
    public class RemainingTrafficResponse : BaseBackendResponse {
        bool isUnlimited;
        long trafficStart;
        long trafficLimit;
        long trafficUsed;
        long trafficRemaining;

        public RemainingTrafficResponse() {
        }

        /// <summary>
        /// Has no DataMember, so deserialization never sets it. It stays false until code in this
        /// assembly assigns it, and nothing here derives it from the traffic values.
        /// </summary>
        public bool IsUnlimited {
            get => isUnlimited;
            internal set => isUnlimited = value;
        }

        [DataMember(Name = "traffic_start")]
        public long TrafficStart {
            get => trafficStart;
            internal set => trafficStart = value;
        }

        [DataMember(Name = "traffic_limit")]
        public long TrafficLimit {
            get => trafficLimit;
            internal set => trafficLimit = value;
        }

        [DataMember(Name = "traffic_used")]
        public long TrafficUsed {
            get => trafficUsed;
            internal set => trafficUsed = value;
        }

        [DataMember(Name = "traffic_remaining")]
        public long TrafficRemaining {
            get => trafficRemaining;
            internal set => trafficRemaining = value;
        }
    }
}
