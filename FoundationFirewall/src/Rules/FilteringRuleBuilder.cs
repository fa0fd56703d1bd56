using Foundation.Annotations;
using Foundation.Common.Networking;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Net;
using System.Net.Sockets;

namespace Foundation.Firewall.Rules
{
    /// <summary>
    /// Each With method replaces the whole rule with a modified copy, so a FilteringRule returned
    /// earlier by Build is never changed by later calls.
    /// </summary>
    internal sealed class FilteringRuleBuilder : IFilteringRuleBuilder
    {
        /// <summary>
        /// This holds the latest copy. Because it is reassigned on every call, a single builder
        /// instance must not be used from several threads at once.
        /// </summary>
        FilteringRule Rule;
        private FilteringRuleBuilder(string description)
        {
            // Temporary fixed value for protocol type to ensure that somebody doesn't forget to set protocol during development
            Rule = new FilteringRule(description) { ProtocolType = ProtocolType.Unknown }; 
        }
        /// <summary>
        /// The description check in the FilteringRule constructor runs here, so a bad description
        /// fails immediately, not at Build.
        /// </summary>
        public static IFilteringRuleBuilder Create(string description) => new FilteringRuleBuilder(description);
        /// <summary>
        /// Set the transport layer protocol type (such as TCP or UDP).
        /// </summary>
        /// <remarks>Must not be <see cref="ProtocolType.Unknown"/></remarks>
        /// <seealso cref="ProtocolType"/>
        public IFilteringRuleBuilder WithProtocol(ProtocolType protocolType)
        {
            Rule = Rule with { ProtocolType = protocolType };
            return this;
        }
        /// <summary>
        /// Set the Address family (e.g., IPv4 or IPv6).
        /// </summary>
        /// <seealso cref="AddressFamily"/>
        public IFilteringRuleBuilder WithAddressFamily(AddressFamily addressFamily)
        {
            Rule = Rule with { AddressFamily = addressFamily };
            return this;
        }
        /// <summary>
        /// Sets the associated with this rule. If provided, the rule applies only to the process with the given ID.
        /// </summary>
        /// <seealso cref="WithProcessName(string)"/>
        /// <remarks>Not supported by all platforms and may be ignored.</remarks>
        public IFilteringRuleBuilder WithProcessId(int processId)
        {
            Rule = Rule with { ProcessId = processId };
            return this;
        }
        /// <summary>
        /// Sets the filtering direction (e.g., Inbound or Outbound).
        /// </summary>
        /// <seealso cref="FilteringRuleDirection"/>
        public IFilteringRuleBuilder WithDirection(FilteringRuleDirection direction)
        {
            Rule = Rule with { Direction = direction };
            return this;
        }
        /// <summary>
        /// Sets the list of local TCP/UDP ports to which this rule applies.
        /// </summary>
        /// <param name="localPort">Port between 0 and 65535</param>
        public IFilteringRuleBuilder WithLocalPort(int localPort)
        {
            // An out-of-range port is rejected before the rule is touched, so a failed call leaves
            // the previously set ports in place.
            Check.InRange(ref localPort, 0, 65535, nameof(localPort));
            // This replaces the whole list rather than appending. For example, WithLocalPort(80)
            // followed by WithLocalPort(443) leaves only 443.
            Rule = Rule with {  LocalPorts = ImmutableArray.Create(localPort) };
            return this;
        }
        /// <summary>
        /// Sets the list of local TCP/UDP ports to which this rule applies.
        /// </summary>
        /// <param name="localPorts">Ports between 0 and 65535</param>
        public IFilteringRuleBuilder WithLocalPorts(params int[] localPorts) => WithLocalPorts((IEnumerable<int>)localPorts);
        /// <summary>
        /// Sets the list of local TCP/UDP ports to which this rule applies.
        /// </summary>
        /// <param name="localPorts">Ports between 0 and 65535</param>
        public IFilteringRuleBuilder WithLocalPorts(IEnumerable<int> localPorts)
        {
            // The sequence returned by the check is the one that gets stored, so the ports are
            // read only through what Check returns.
            localPorts = Check.InRange(localPorts, 0, 65535, nameof(localPorts));
            // CreateRange copies the values, so changing the caller's array later does not alter
            // the rule. An empty input gives a rule with no local ports.
            Rule = Rule with { LocalPorts = ImmutableArray.CreateRange(localPorts) };
            return this;
        }
        /// <summary>
        /// Sets the list of remote TCP/UDP ports to which this rule applies.
        /// </summary>
        /// <param name="remotePort">Port between 0 and 65535</param>
        public IFilteringRuleBuilder WithRemotePort(int remotePort)
        {
            Check.InRange(ref remotePort, 0, 65535, nameof(remotePort));
            // As with local ports, this overwrites any earlier list instead of adding to it.
            Rule = Rule with { RemotePorts = ImmutableArray.Create(remotePort) };
            return this;
        }
        /// <summary>
        /// Sets the list of remote TCP/UDP ports to which this rule applies.
        /// </summary>
        /// <param name="remotePorts">Ports between 0 and 65535</param>
        public IFilteringRuleBuilder WithRemotePorts(params int[] remotePorts) => WithRemotePorts((IEnumerable<int>)remotePorts);
        /// <summary>
        /// Sets the list of remote TCP/UDP ports to which this rule applies.
        /// </summary>
        /// <param name="remotePorts">Ports between 0 and 65535</param>
        public IFilteringRuleBuilder WithRemotePorts(IEnumerable<int> remotePorts)
        {
            remotePorts = Check.InRange(remotePorts, 0, 65535, nameof(remotePorts));
            // The values are copied into an immutable array, and any previous remote ports are
            // discarded.
            Rule = Rule with { RemotePorts = ImmutableArray.CreateRange(remotePorts) };
            return this;
        }
        /// <summary>
        /// Sets the local IP address that's targeted by this rule. A null value indicates no restriction on the local addresses.
        /// </summary>
        public IFilteringRuleBuilder WithLocalIPAddress(IPAddress localAddress) => WithLocalIPNetworkPrefix(IPNetworkPrefix.CreateDirect(localAddress));
        /// <summary>
        /// Sets the local IP network prefix that's targeted by this rule. A null value indicates no restriction on the local addresses.
        /// </summary>
        public IFilteringRuleBuilder WithLocalIPNetworkPrefix(IPNetworkPrefix localAddressPrefix)
        {
            Rule = Rule with { LocalNetworkPrefix = localAddressPrefix };
            return this;
        }
        /// <summary>
        /// Sets the remote IP address that's targeted by this rule. A null value indicates no restriction on the remote addresses.
        /// </summary>
        public IFilteringRuleBuilder WithRemoteIPAddress(IPAddress remoteAddress) => WithRemoteIPNetworkPrefix(IPNetworkPrefix.CreateDirect(remoteAddress));
        /// <summary>
        /// Sets the remote IP network prefix that's targeted by this rule. A null value indicates no restriction on the remote addresses.
        /// </summary>
        public IFilteringRuleBuilder WithRemoteIPNetworkPrefix(IPNetworkPrefix remoteAddressPrefix)
        {
            Rule = Rule with { RemoteNetworkPrefix = remoteAddressPrefix };
            return this;
        }
        /// <summary>
        /// Sets additional flags that control advanced antialiasing, such as trusting applications.
        /// </summary>
        public IFilteringRuleBuilder WithFilteringFlags(FilteringFlags filteringFlags)
        {
            Rule = Rule with { FilteringFlags = filteringFlags };
            return this;
        }
        /// <summary>
        /// Sets the process name (such as file name) associated with this rule, if specified.
        /// </summary>
        /// <seealso cref="WithProcessId(int)"/>
        /// <remarks>Not supported by all platforms. On Windows, this will correspond to the file name of the program itself (without the full path).</remarks>
        public IFilteringRuleBuilder WithProcessName(string processName)
        {
            Rule = Rule with { ProcessName = processName };
            return this;
        }
        /// <summary>
        /// Returns the rule being built.
        /// </summary>
        public FilteringRule Build() => Rule;
    }
}
