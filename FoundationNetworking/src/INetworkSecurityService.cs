using System;

namespace Foundation.Networking
{
    /// <summary>
    /// Judges whether wireless networks are protected.
    /// </summary>
    public interface INetworkSecurityService
    {
        bool IsWirelessNetworkSafe(Guid interfaceId);

        /// <summary>
        /// Null when no wireless network is connected.
        /// </summary>
        bool? IsCurrentWirelessNetworkSafe();
    }
}
