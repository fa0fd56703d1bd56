using System;
using System.Collections.Generic;
using Foundation.Common;
using Foundation.Common.Networking.Wireless;
using Foundation.Common.Networking.Wireless.Notification;

namespace Foundation.Networking.Wireless
{
    /// <summary>
    /// The wireless service of this machine. Queries give null, false or nothing when the service
    /// cannot be reached; notifications arrive between counted Enable and Disable calls.
    /// </summary>
    public interface IWlanService
    {
        event ValueEventHandler<WlanNotification> NotificationArrived;

        void Enable();

        void Disable();

        /// <summary>
        /// The first connected wireless network; null when there is none.
        /// </summary>
        WlanAdapterInfo GetActiveWlanAdapterInfo();

        WlanAdapterInfo GetWlanAdapterInfo(Guid interfaceId);

        IEnumerable<WlanConnectionInfo> EnumerateWirelessConnectionInfo();

        bool TryQueryWirelessConnectionInfo(Guid interfaceGuid, out WlanConnectionInfo connectionInfo);
    }
}
