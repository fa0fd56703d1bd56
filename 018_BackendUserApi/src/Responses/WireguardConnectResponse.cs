/*
 * Maps a WireGuard connect reply onto properties, one DataMember per snake_case key such as
 * session_id and connect_port. Getters are public and setters internal, so outside code can read
 * the values but not change them. Keys absent from the payload leave their property at the type
 * default: null for strings and zero for the port and the numeric timers.
 */
using System.Runtime.Serialization;

namespace Backend.UserApi.Responses
{
    [DataContract]
    public class WireguardConnectResponse : BaseBackendResponse
    {
        private string sessionId;
        private string serverPublicKey;
        private string internalIP;
        private string internalIPLength;
        private string internalIPv6;
        private string internalIPv6Length;
        private string connectIP;
        private int connectPort;
        private string connectIPv6;
        private long rxTimeout;
        private long persistentKeepalive;
        private long ttl;

        [DataMember(Name = "session_id")]
        public string SessionId
        {
            get { return sessionId; }
            internal set { sessionId = value; }
        }

        [DataMember(Name = "server_public_key")]
        public string ServerPublicKey
        {
            get { return serverPublicKey; }
            internal set { serverPublicKey = value; }
        }

        [DataMember(Name = "internal_ip")]
        public string InternalIP
        {
            get { return internalIP; }
            internal set { internalIP = value; }
        }

        /// <summary>
        /// The length is kept as text rather than a number, so callers must parse it before doing
        /// arithmetic with it. The same holds for InternalIPv6Length.
        /// </summary>
        [DataMember(Name = "internal_ip_len")]
        public string InternalIPLength
        {
            get { return internalIPLength; }
            internal set { internalIPLength = value; }
        }

        [DataMember(Name = "internal_ip6")]
        public string InternalIPv6
        {
            get { return internalIPv6; }
            internal set { internalIPv6 = value; }
        }

        [DataMember(Name = "internal_ip6_len")]
        public string InternalIPv6Length
        {
            get { return internalIPv6Length; }
            internal set { internalIPv6Length = value; }
        }

        [DataMember(Name = "connect_ip")]
        public string ConnectIP
        {
            get { return connectIP; }
            internal set { connectIP = value; }
        }

        /// <summary>
        /// A missing connect_port leaves 0, which is not a usable port, so callers should check it.
        /// </summary>
        [DataMember(Name = "connect_port")]
        public int ConnectPort
        {
            get { return connectPort; }
            internal set { connectPort = value; }
        }

        [DataMember(Name = "connect_ip6")]
        public string ConnectIPv6
        {
            get { return connectIPv6; }
            internal set { connectIPv6 = value; }
        }

        /// <summary>
        /// Read as a long with no unit attached here; any scaling to a time span is left to the
        /// consumer.
        /// </summary>
        [DataMember(Name = "rx_timeout")]
        public long RXTimeout
        {
            get { return rxTimeout; }
            internal set { rxTimeout = value; }
        }

        [DataMember(Name = "persistent_keepalive")]
        public long PersistentKeepalive
        {
            get { return persistentKeepalive; }
            internal set { persistentKeepalive = value; }
        }

        [DataMember(Name = "ttl")]
        public long TTL
        {
            get { return ttl; }
            internal set { ttl = value; }
        }

        /// <summary>
        /// A data contract serializer bypasses this constructor, so nothing here runs on
        /// deserialization.
        /// </summary>
        public WireguardConnectResponse()
        {
        }
    }
}
