/*
 * Answers whether a wireless connection is secure, either for an interface given by GUID through
 * the IWlanService connection query, or for the adapter the service reports as active.
 */
using System;
using System.Net.NetworkInformation;
using Foundation;
using Foundation.Annotations;
using Foundation.Common.Networking;
using Foundation.Networking;
using Foundation.Networking.Wireless;

namespace Foundation.Networking
{
    internal sealed class NetworkSecurityService : INetworkSecurityService
    {
        private readonly IWlanService _wlanService;

        public NetworkSecurityService(IWlanService wlanService)
        {
            this._wlanService = wlanService.NotNull(nameof(wlanService));
        }

        public bool IsWirelessNetworkSafe(Guid interfaceId)
        {
            if (!Foundation.Common.Networking.NetworkInterfaceIndexExtensions.TryCreateFromGuid(interfaceId, out var index))
            {
                return false;
            }

            // The GUID is resolved to the lowest interface in its stack, and that interface's own
            // GUID is queried only if it is Wireless80211. Any other type, an unconvertible GUID
            // or a failed query yields false.
            var stackTop = index.GetTheLowestInterfaceInStack();
            if (stackTop.GetNetworkInterfaceType() == NetworkInterfaceType.Wireless80211)
            {
                var interfaceGuid = stackTop.GetNetworkInterfaceGuid();
                if (this._wlanService.TryQueryWirelessConnectionInfo(interfaceGuid, out var connectionInfo))
                {
                    return connectionInfo.IsSecure;
                }
            }

            return false;
        }

        public bool? IsCurrentWirelessNetworkSafe()
        {
            // Null when the service reports no active adapter.
            return this._wlanService.GetActiveWlanAdapterInfo()?.IsSafeNetwork;
        }
    }
}
