/*
 * Builds a BindingRule through fluent calls. Each With method writes one property of the rule
 * created in the constructor and returns the builder, so calls can be chained, and Build hands
 * back that rule. A later call to the same setting overwrites an earlier one.
 */
using Foundation.Annotations;
using Foundation.Common.Networking;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Net;
using System.Net.Sockets;

namespace Foundation.Firewall.Rules
{
    internal sealed class BindingRuleBuilder : IBindingRuleBuilder
    {
        private readonly BindingRule m_rule;

        public IBindingRuleBuilder WithProtocol(ProtocolType protocolType)
        {
            m_rule.ProtocolType = protocolType;
            return this;
        }

        public IBindingRuleBuilder WithAddressFamily(AddressFamily addressFamily)
        {
            m_rule.AddressFamily = addressFamily;
            return this;
        }

        public IBindingRuleBuilder WithProcessId(int processId)
        {
            m_rule.ProcessId = processId;
            return this;
        }

        public IBindingRuleBuilder WithProcessName(string processName)
        {
            m_rule.ProcessName = processName;
            return this;
        }

        public IBindingRuleBuilder WithLocalPort(int localPort)
        {
            Check.InRange(ref localPort, 0, 65535, nameof(localPort));
            // This replaces the whole port list rather than adding to it: WithLocalPort(80)
            // followed by WithLocalPort(443) leaves LocalPorts as [443].
            m_rule.LocalPorts = ImmutableArray.Create(localPort);
            return this;
        }

        public IBindingRuleBuilder WithLocalPorts(params int[] localPorts)
        {
            // The cast selects the IEnumerable<int> overload instead of calling this params
            // overload again.
            return WithLocalPorts(localPorts: (IEnumerable<int>) localPorts);
        }

        public IBindingRuleBuilder WithLocalPorts(IEnumerable<int> localPorts)
        {
            // The sequence returned by Check.InRange, bounded to 0 through 65535, is what gets
            // copied, so WithLocalPorts(80, 443) gives LocalPorts [80, 443].
            localPorts = Check.InRange(localPorts, 0, 65535, nameof(localPorts));
            m_rule.LocalPorts = ImmutableArray.CreateRange(localPorts);
            return this;
        }

        public IBindingRuleBuilder WithNewLocalPort(int localPort)
        {
            Check.InRange(ref localPort, 0, 65535, nameof(localPort));
            m_rule.NewLocalPort = localPort;
            return this;
        }

        public IBindingRuleBuilder WithLocalIPAddress(IPAddress localAddress)
        {
            // This sets LocalNetworkPrefix through the prefix method, so it and
            // WithLocalIPNetworkPrefix overwrite each other and whichever is called last wins.
            return WithLocalIPNetworkPrefix(IPNetworkPrefix.CreateDirect(localAddress));
        }

        public IBindingRuleBuilder WithNewLocalIPAddress(IPAddress localAddress)
        {
            m_rule.NewLocalIPAddress = localAddress;
            return this;
        }

        public IBindingRuleBuilder WithLocalIPNetworkPrefix(IPNetworkPrefix localAddressPrefix)
        {
            m_rule.LocalNetworkPrefix = localAddressPrefix;
            return this;
        }

        public IBindingRuleBuilder WithFilteringFlags(FilteringFlags filteringFlags)
        {
            m_rule.FilteringFlags = filteringFlags;
            return this;
        }

        public BindingRule Build()
        {
            // Build returns the single rule instance the builder holds, not a copy, so With calls
            // made after Build also change the rule already returned.
            return m_rule;
        }

        public BindingRuleBuilder()
        {
            m_rule = new BindingRule();
        }
    }
}
