using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Foundation.Common.Networking;

namespace Foundation.Firewall.Rules
{
    /// <summary>
    /// Builds a <see cref="FilteringRule"/> one setting at a time; every With call returns the
    /// builder so calls can be chained.
    /// </summary>
    public interface IFilteringRuleBuilder
    {
        IFilteringRuleBuilder WithProtocol(ProtocolType protocolType);

        IFilteringRuleBuilder WithAddressFamily(AddressFamily addressFamily);

        /// <summary>
        /// FilteringRule treats a negative id as not set. The rule that lets this process through
        /// passes the current process id.
        /// </summary>
        IFilteringRuleBuilder WithProcessId(int processId);

        IFilteringRuleBuilder WithProcessName(string processName);

        IFilteringRuleBuilder WithDirection(FilteringRuleDirection direction);

        IFilteringRuleBuilder WithLocalPort(int localPort);

        IFilteringRuleBuilder WithLocalPorts(params int[] localPorts);

        IFilteringRuleBuilder WithLocalPorts(IEnumerable<int> localPorts);

        /// <summary>
        /// CreateBlockDnsRule passes 53 here to match outbound DNS.
        /// </summary>
        IFilteringRuleBuilder WithRemotePort(int remotePort);

        /// <summary>
        /// The params overload also accepts a call with no ports.
        /// </summary>
        IFilteringRuleBuilder WithRemotePorts(params int[] remotePorts);

        IFilteringRuleBuilder WithRemotePorts(IEnumerable<int> remotePorts);

        IFilteringRuleBuilder WithLocalIPAddress(IPAddress localAddress);

        IFilteringRuleBuilder WithLocalIPNetworkPrefix(IPNetworkPrefix localAddressPrefix);

        IFilteringRuleBuilder WithRemoteIPAddress(IPAddress remoteAddress);

        IFilteringRuleBuilder WithRemoteIPNetworkPrefix(IPNetworkPrefix remoteAddressPrefix);

        /// <summary>
        /// A combined value such as Block | SkipOnStop carries both an engine flag and a hint.
        /// </summary>
        IFilteringRuleBuilder WithFilteringFlags(FilteringFlags filteringFlags);

        /// <summary>
        /// The rule returned is immutable. Later changes go through a with expression, as the
        /// permit rule does for Weight.
        /// </summary>
        FilteringRule Build();
    }
}
