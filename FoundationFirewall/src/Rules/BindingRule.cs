/*
 * Holds the settings of one binding rule: protocol, address family, owning process, the local
 * ports and address prefix to match, the replacement port and address, and filtering flags.
 * Getters are public and setters are internal, so outside code only reads a rule that code in this
 * assembly, such as BindingRuleBuilder, has filled in.
 */
using Foundation.Common.Networking;
using System.Collections.Immutable;
using System.Net;
using System.Net.Sockets;

namespace Foundation.Firewall.Rules
{
    public sealed class BindingRule
    {
        private AddressFamily m_addressFamily;
        private ProtocolType m_protocolType;
        private int m_processId;
        private string m_processName;
        private ImmutableArray<int> m_localPorts;
        private int m_newLocalPort;
        private IPNetworkPrefix m_localNetworkPrefix;
        private IPAddress m_newLocalAddress;
        private FilteringFlags m_filteringFlags;

        public AddressFamily AddressFamily
        {
            get => m_addressFamily;
            internal set => m_addressFamily = value;
        }

        public ProtocolType ProtocolType
        {
            get => m_protocolType;
            internal set => m_protocolType = value;
        }

        public int ProcessId
        {
            get => m_processId;
            internal set => m_processId = value;
        }

        public string ProcessName
        {
            get => m_processName;
            internal set => m_processName = value;
        }

        public ImmutableArray<int> LocalPorts
        {
            get => m_localPorts;
            internal set => m_localPorts = value;
        }

        public int NewLocalPort
        {
            get => m_newLocalPort;
            internal set => m_newLocalPort = value;
        }

        public IPNetworkPrefix LocalNetworkPrefix
        {
            get => m_localNetworkPrefix;
            internal set => m_localNetworkPrefix = value;
        }

        public IPAddress NewLocalIPAddress
        {
            get => m_newLocalAddress;
            internal set => m_newLocalAddress = value;
        }

        public FilteringFlags FilteringFlags
        {
            get => m_filteringFlags;
            internal set => m_filteringFlags = value;
        }

        public BindingRule()
        {
            // A default ImmutableArray is uninitialized and throws when enumerated, so ports start
            // as the empty array. The other fields keep their type defaults: 0 for ints and null
            // for references.
            m_localPorts = ImmutableArray<int>.Empty;
        }
    }
}
