using System;
using Foundation.Common.Networking.Wireless.Notification;

namespace Foundation.Common.Networking.Wireless
{
    /// <summary>
    /// Entry point to the native Wi-Fi API. Failures throw a
    /// <see cref="System.Net.NetworkInformation.NetworkInformationException"/> (a
    /// <see cref="System.ComponentModel.Win32Exception"/>) with the native error code.
    /// </summary>
    public static class Wlan
    {
        /// <summary>
        /// Receives a notification together with the context given at registration.
        /// </summary>
        public delegate void WlanNotificationCallback(WlanNotification notificationData, IntPtr context);

        /// <summary>
        /// Opens a session with the wireless service; dispose the client to close it.
        /// </summary>
        public static WlanClient OpenClient()
        {
            WlanNative.Check(WlanNative.WlanOpenHandle(WlanNative.ClientVersion, IntPtr.Zero, out _, out var handle));
            return new WlanClient(handle);
        }
    }
}
