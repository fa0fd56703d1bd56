using System.Configuration;
using System.Net;
using System.Net.NetworkInformation;

namespace Foundation.Common.Networking
{
    public static class NetworkExtension
    {
        /// <summary>
        /// The DNS server given to a tunnel adapter: the "DefaultDnsAddress" application setting,
        /// or this machine (127.0.0.1) when the setting is missing or not an address.
        /// </summary>
        public static IPAddress DefaultDnsAddress { get; } =
            IPAddress.TryParse(ConfigurationManager.AppSettings["DefaultDnsAddress"], out var address) ? address : IPAddress.Loopback;

        /// <summary>
        /// The interface the default route goes through; false when there is no such route, or no
        /// IP helper to ask (Mono off Windows).
        /// </summary>
        public static bool TryGetPrimaryNetworkInterfaceIndex(out NetworkInterfaceIndex index)
        {
            try
            {
                index = RoutingTable.GetBestInterfaceForAddress(IPAddress.Any);
                return index != NetworkInterfaceIndex.Unknown;
            }
            catch (System.Exception exception) when (exception is NetworkInformationException || exception is System.DllNotFoundException)
            {
                index = NetworkInterfaceIndex.Unknown;
                return false;
            }
        }
    }
}
