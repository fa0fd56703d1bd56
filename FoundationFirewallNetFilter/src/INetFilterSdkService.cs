using System;
using Foundation.NetFilterSdk.Interop;

namespace Foundation.Firewall.NetFilter
{
    /// <summary>
    /// The NetFilter driver as the firewall uses it: rules, and passing on the connections and
    /// data it indicates. Every call throws <see cref="InvalidOperationException"/> while the SDK
    /// is disabled or the driver is not available.
    /// </summary>
    internal interface INetFilterSdkService
    {
        /// <summary>
        /// Replaces the filtering rules in force.
        /// </summary>
        void SetFilteringRules(NF_RULE_EX[] rules);

        void DeleteFilteringRules();

        /// <summary>
        /// Replaces the binding rules in force.
        /// </summary>
        void SetBindingRules(NF_BINDING_RULE[] rules);

        void DeleteBindingRules();

        void CompleteTcpConnectRequest(ulong id, NF_TCP_CONN_INFO connectionInfo);

        void CompleteUdpConnectRequest(ulong id, NF_UDP_CONN_REQUEST connectionInfo);

        void TcpPostReceive(ulong id, IntPtr buffer, int length);

        void TcpPostSend(ulong id, IntPtr buffer, int length);

        void UdpPostReceive(ulong id, IntPtr remoteAddress, IntPtr buffer, int length, IntPtr options);

        void UdpPostSend(ulong id, IntPtr remoteAddress, IntPtr buffer, int length, IntPtr options);

        void IPPostReceive(IntPtr buffer, int length, NF_IP_PACKET_OPTIONS options);

        void IPPostSend(IntPtr buffer, int length, NF_IP_PACKET_OPTIONS options);
    }
}
