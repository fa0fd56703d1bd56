using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Foundation.Annotations;
using Foundation.Common.Networking;
using Foundation.Firewall.Rules;
using Foundation.NetFilterSdk.Interop;

namespace Foundation.Firewall.NetFilter
{
    /// <summary>
    /// Puts the firewall's rules in force in the NetFilter driver. A rule with several ports
    /// becomes one driver rule per port (and per pair of local and remote ports); ports go to
    /// the driver in network byte order, and only the engine's own filtering flags are passed on.
    /// </summary>
    internal sealed class NetFilterSdkRuleConsumer : IFilteringRuleConsumer, IBindingRuleConsumer
    {
        /// <summary>
        /// Only the low 16 bits of a rule's flags reach the driver; higher bits are masked off
        /// below.
        /// </summary>
        private const FilteringFlags EngineFlags = (FilteringFlags)0xFFFF;

        private readonly INetFilterSdkService service;

        public NetFilterSdkRuleConsumer(INetFilterSdkService service)
        {
            this.service = Check.NotNull(service, nameof(service));
        }

        public void Consume(IEnumerable<FilteringRule> rules)
        {
            Check.NotNull(rules, nameof(rules));
            // Expanded once into an array so the empty check and the driver call see the same
            // rules.
            var nativeRules = rules.SelectMany(ToNative).ToArray();
            // An empty set deletes all filtering rules instead of sending an empty array.
            if (nativeRules.Length == 0)
            {
                service.DeleteFilteringRules();
            }
            else
            {
                service.SetFilteringRules(nativeRules);
            }
        }

        public void Consume(IEnumerable<BindingRule> rules)
        {
            Check.NotNull(rules, nameof(rules));
            // Unlike filtering rules, an empty set still goes to SetBindingRules, which clears the
            // existing binding rules and adds none.
            service.SetBindingRules(rules.SelectMany(ToNative).ToArray());
        }

        void IFilteringRuleConsumer.Clear() => service.DeleteFilteringRules();

        void IBindingRuleConsumer.Clear() => service.DeleteBindingRules();

        private static IEnumerable<NF_RULE_EX> ToNative(FilteringRule rule)
        {
            // An unspecified family is taken from the local prefix, then from the remote one; with
            // neither, Unspecified (0) is sent.
            var addressFamily = rule.AddressFamily != AddressFamily.Unspecified
                ? rule.AddressFamily
                : rule.LocalNetworkPrefix?.Prefix.AddressFamily ?? rule.RemoteNetworkPrefix?.Prefix.AddressFamily ?? AddressFamily.Unspecified;

            // This is a cross product: 2 local and 3 remote ports give 6 driver rules. An empty
            // list counts as the single port 0.
            foreach (var localPort in PortsOrAny(rule.LocalPorts))
            {
                foreach (var remotePort in PortsOrAny(rule.RemotePorts))
                {
                    // A process id of zero or below is sent as 0, and a null process name as an
                    // empty string.
                    yield return new NF_RULE_EX
                    {
                        protocol = ToProtocol(rule.ProtocolType),
                        processId = rule.ProcessId > 0 ? (uint)rule.ProcessId : 0,
                        direction = (byte)rule.Direction,
                        localPort = ToNetworkOrder(localPort),
                        remotePort = ToNetworkOrder(remotePort),
                        ip_family = (ushort)addressFamily,
                        localIpAddress = ToAddressBytes(rule.LocalNetworkPrefix?.Prefix),
                        localIpAddressMask = ToMaskBytes(rule.LocalNetworkPrefix),
                        remoteIpAddress = ToAddressBytes(rule.RemoteNetworkPrefix?.Prefix),
                        remoteIpAddressMask = ToMaskBytes(rule.RemoteNetworkPrefix),
                        filteringFlag = (uint)(rule.FilteringFlags & EngineFlags),
                        processName = rule.ProcessName ?? string.Empty
                    };
                }
            }
        }

        private static IEnumerable<NF_BINDING_RULE> ToNative(BindingRule rule)
        {
            var addressFamily = rule.AddressFamily != AddressFamily.Unspecified
                ? rule.AddressFamily
                : rule.LocalNetworkPrefix?.Prefix.AddressFamily ?? rule.NewLocalIPAddress?.AddressFamily ?? AddressFamily.Unspecified;

            // One binding rule per local port; NewLocalPort is a single value, so every expanded
            // rule rebinds to the same port.
            foreach (var localPort in PortsOrAny(rule.LocalPorts))
            {
                yield return new NF_BINDING_RULE
                {
                    protocol = ToProtocol(rule.ProtocolType),
                    processId = rule.ProcessId > 0 ? (uint)rule.ProcessId : 0,
                    processName = rule.ProcessName ?? string.Empty,
                    localPort = ToNetworkOrder(localPort),
                    ip_family = (ushort)addressFamily,
                    localIpAddress = ToAddressBytes(rule.LocalNetworkPrefix?.Prefix),
                    localIpAddressMask = ToMaskBytes(rule.LocalNetworkPrefix),
                    newLocalIpAddress = ToAddressBytes(rule.NewLocalIPAddress),
                    newLocalPort = ToNetworkOrder(rule.NewLocalPort),
                    filteringFlag = (uint)(rule.FilteringFlags & EngineFlags)
                };
            }
        }

        /// <summary>
        /// Zero stands for any port.
        /// </summary>
        private static IEnumerable<int> PortsOrAny(System.Collections.Immutable.ImmutableArray<int> ports) =>
            ports.IsDefaultOrEmpty ? new[] { 0 } : (IEnumerable<int>)ports;

        /// <summary>
        /// An unset protocol matches any protocol.
        /// </summary>
        private static int ToProtocol(ProtocolType protocolType) =>
            protocolType == ProtocolType.Unknown || protocolType == ProtocolType.Unspecified ? 0 : (int)protocolType;

        /// <summary>
        /// Swaps the two bytes on a little-endian host, so port 443 (0x01BB) is sent as 0xBB01,
        /// which is 47873. The unchecked casts let ports above 32767 pass through short and back
        /// without loss.
        /// </summary>
        private static ushort ToNetworkOrder(int port) => unchecked((ushort)IPAddress.HostToNetworkOrder((short)port));

        private static byte[] ToAddressBytes(IPAddress address)
        {
            // The buffer always has the driver's full length. A null address leaves it zeroed; a
            // shorter address fills only the leading bytes.
            var bytes = new byte[NF_CONSTANTS.NF_MAX_IP_ADDRESS_LENGTH];
            if (address != null)
            {
                var addressBytes = address.GetAddressBytes();
                // An IPv6 address takes 16 bytes, so NF_MAX_IP_ADDRESS_LENGTH must be at least
                // that.
                Buffer.BlockCopy(addressBytes, 0, bytes, 0, addressBytes.Length);
            }

            return bytes;
        }

        /// <summary>
        /// The prefix length as a mask, such as 255.255.255.0 for /24; no prefix gives an empty
        /// mask, which matches any address.
        /// </summary>
        private static byte[] ToMaskBytes(IPNetworkPrefix prefix)
        {
            var bytes = new byte[NF_CONSTANTS.NF_MAX_IP_ADDRESS_LENGTH];
            if (prefix != null)
            {
                // Bits are set from the high bit of byte 0 onward: /20 gives 255.255.240.0.
                for (var bit = 0; bit < prefix.PrefixLength; bit++)
                {
                    bytes[bit / 8] |= (byte)(0x80 >> (bit % 8));
                }
            }

            return bytes;
        }
    }
}
