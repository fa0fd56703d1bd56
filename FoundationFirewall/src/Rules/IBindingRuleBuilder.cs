using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Foundation.Common.Networking;

namespace Foundation.Firewall.Rules
{
    /// <summary>
    /// Builds a <see cref="BindingRule"/> one setting at a time; every With call returns the
    /// builder so calls can be chained.
    /// </summary>
    public interface IBindingRuleBuilder
    {
        /// <summary>
        /// Each With call returns the builder so calls can be chained. Build ends the chain.
        /// </summary>
        IBindingRuleBuilder WithProtocol(ProtocolType protocolType);

        IBindingRuleBuilder WithAddressFamily(AddressFamily addressFamily);

        IBindingRuleBuilder WithProcessId(int processId);

        IBindingRuleBuilder WithProcessName(string processName);

        /// <summary>
        /// WithLocalPort takes one port and WithLocalPorts takes several. The params overload also
        /// accepts a call with no ports.
        /// </summary>
        IBindingRuleBuilder WithLocalPort(int localPort);

        IBindingRuleBuilder WithLocalPorts(params int[] localPorts);

        /// <summary>
        /// Accepts any sequence of ports, not only an array.
        /// </summary>
        IBindingRuleBuilder WithLocalPorts(IEnumerable<int> localPorts);

        IBindingRuleBuilder WithNewLocalPort(int localPort);

        IBindingRuleBuilder WithLocalIPAddress(IPAddress localAddress);

        IBindingRuleBuilder WithNewLocalIPAddress(IPAddress localAddress);

        IBindingRuleBuilder WithLocalIPNetworkPrefix(IPNetworkPrefix localAddressPrefix);

        /// <summary>
        /// This is the same FilteringFlags enum that filtering rules use, hint bits included.
        /// </summary>
        IBindingRuleBuilder WithFilteringFlags(FilteringFlags filteringFlags);

        /// <summary>
        /// Returns the rule built from the settings made so far.
        /// </summary>
        BindingRule Build();
    }
}
