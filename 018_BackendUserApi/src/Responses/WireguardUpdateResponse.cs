/*
 * Data contract response whose only added member maps the ttl key to TTL. An absent ttl key leaves
 * TTL at zero.
 */
using System.Runtime.Serialization;

namespace Backend.UserApi.Responses
{
    [DataContract]
    public class WireguardUpdateResponse : BaseBackendResponse
    {
        private long ttl;

        [DataMember(Name = "ttl")]
        public long TTL
        {
            get { return ttl; }
            internal set { ttl = value; }
        }

        public WireguardUpdateResponse()
        {
        }
    }
}
