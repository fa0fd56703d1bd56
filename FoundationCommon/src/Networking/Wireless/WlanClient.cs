using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Foundation.Annotations;
using Foundation.Common.Networking.Wireless.Notification;
using Foundation.Common.Networking.Wireless.Notification.AutoConfiguration;
using Foundation.Common.Networking.Wireless.Notification.HostedNetwork;
using Foundation.Common.Networking.Wireless.Notification.OneX;

namespace Foundation.Common.Networking.Wireless
{
    /// <summary>
    /// A session with the wireless service, opened by <see cref="Wlan.OpenClient"/>.
    /// </summary>
    public sealed class WlanClient : IDisposable
    {
        private readonly object sync = new object();
        private IntPtr handle;

        /// <summary>
        /// Kept in fields while registered, so the delegate native code calls stays alive and the
        /// context stays reachable.
        /// </summary>
        private WlanNative.WlanNotificationCallback nativeCallback;
        private Wlan.WlanNotificationCallback callback;
        private GCHandle context;

        internal WlanClient(IntPtr handle)
        {
            this.handle = handle;
        }

        /// <summary>
        /// Calls back for notifications of the given sources; <see cref="WlanNotificationSource.None"/>
        /// ends the registration.
        /// </summary>
        public void RegisterNotification(WlanNotificationSource source, bool ignoreDuplicate, [NotNull] Wlan.WlanNotificationCallback notificationCallback, object notificationContext)
        {
            Check.NotNull(notificationCallback, nameof(notificationCallback));

            lock (sync)
            {
                var previousContext = context;
                var register = source != WlanNotificationSource.None;
                var newContext = register && notificationContext != null ? GCHandle.Alloc(notificationContext) : default;
                var newNativeCallback = register ? new WlanNative.WlanNotificationCallback(HandleNotification) : null;

                var error = WlanNative.WlanRegisterNotification(
                    ClientHandle, (uint)source, ignoreDuplicate, newNativeCallback,
                    newContext.IsAllocated ? GCHandle.ToIntPtr(newContext) : IntPtr.Zero, IntPtr.Zero, out _);
                if (error != 0)
                {
                    if (newContext.IsAllocated)
                    {
                        newContext.Free();
                    }

                    WlanNative.Check(error);
                }

                callback = register ? notificationCallback : null;
                nativeCallback = newNativeCallback;
                context = newContext;
                if (previousContext.IsAllocated)
                {
                    previousContext.Free();
                }
            }
        }

        /// <summary>
        /// Turns notifications about virtual stations (such as the hosted network) on or off.
        /// </summary>
        public void RegisterVirtualStationNotification(bool register)
        {
            WlanNative.Check(WlanNative.WlanRegisterVirtualStationNotification(ClientHandle, register, IntPtr.Zero));
        }

        /// <summary>
        /// The connection of every wireless interface; interfaces that are not connected give an
        /// empty profile name.
        /// </summary>
        public IEnumerable<WlanConnectionInfo> EnumerateWirelessConnectionInfo()
        {
            WlanNative.Check(WlanNative.WlanEnumInterfaces(ClientHandle, IntPtr.Zero, out var list));
            var interfaces = new List<WlanNative.WLAN_INTERFACE_INFO>();
            try
            {
                var count = Marshal.ReadInt32(list);
                var size = Marshal.SizeOf(typeof(WlanNative.WLAN_INTERFACE_INFO));
                for (var i = 0; i < count; i++)
                {
                    interfaces.Add((WlanNative.WLAN_INTERFACE_INFO)Marshal.PtrToStructure(new IntPtr(list.ToInt64() + 8 + (long)i * size), typeof(WlanNative.WLAN_INTERFACE_INFO)));
                }
            }
            finally
            {
                WlanNative.WlanFreeMemory(list);
            }

            var connections = new List<WlanConnectionInfo>();
            foreach (var info in interfaces)
            {
                connections.Add(info.State == WlanNative.InterfaceStateConnected
                    ? QueryWirelessConnectionInfo(info.InterfaceGuid)
                    : new WlanConnectionInfo(string.Empty, false, false));
            }

            return connections;
        }

        /// <summary>
        /// The current connection of the interface; throws when the interface is not wireless or
        /// not connected.
        /// </summary>
        public WlanConnectionInfo QueryWirelessConnectionInfo(Guid interfaceGuid)
        {
            WlanNative.Check(WlanNative.WlanQueryInterface(ClientHandle, ref interfaceGuid, WlanNative.CurrentConnectionOpcode, IntPtr.Zero, out _, out var data, out _));
            try
            {
                var attributes = (WlanNative.WLAN_CONNECTION_ATTRIBUTES)Marshal.PtrToStructure(data, typeof(WlanNative.WLAN_CONNECTION_ATTRIBUTES));
                return new WlanConnectionInfo(attributes.ProfileName, attributes.SecurityEnabled != 0, attributes.State == WlanNative.InterfaceStateConnected);
            }
            finally
            {
                WlanNative.WlanFreeMemory(data);
            }
        }

        public void Dispose()
        {
            lock (sync)
            {
                if (handle == IntPtr.Zero)
                {
                    return;
                }

                // Closing the session also ends its notification registration.
                WlanNative.WlanCloseHandle(handle, IntPtr.Zero);
                handle = IntPtr.Zero;
                callback = null;
                nativeCallback = null;
                if (context.IsAllocated)
                {
                    context.Free();
                }
            }
        }

        private IntPtr ClientHandle => handle != IntPtr.Zero ? handle : throw new ObjectDisposedException(nameof(WlanClient));

        private void HandleNotification(IntPtr notificationData, IntPtr notificationContext)
        {
            var target = callback;
            if (target == null || notificationData == IntPtr.Zero)
            {
                return;
            }

            var data = (WlanNative.WLAN_NOTIFICATION_DATA)Marshal.PtrToStructure(notificationData, typeof(WlanNative.WLAN_NOTIFICATION_DATA));
            target(CreateNotification(data), notificationContext);
        }

        /// <summary>
        /// Gives each known source and code its own notification type; anything else becomes a
        /// plain <see cref="WlanNotification"/>.
        /// </summary>
        private static WlanNotification CreateNotification(WlanNative.WLAN_NOTIFICATION_DATA data)
        {
            var source = (WlanNotificationSource)data.NotificationSource;
            var code = unchecked((int)data.NotificationCode);
            var interfaceGuid = data.InterfaceGuid;

            switch (source)
            {
                case WlanNotificationSource.ACM when code == ConnectionCompletedNotification.NotificationCode && data.Data != IntPtr.Zero:
                    var connection = (WlanNative.WLAN_CONNECTION_NOTIFICATION_DATA)Marshal.PtrToStructure(data.Data, typeof(WlanNative.WLAN_CONNECTION_NOTIFICATION_DATA));
                    return new ConnectionCompletedNotification(interfaceGuid,
                        new ConnectionDetails(connection.ProfileName, connection.Ssid.ToString(), connection.SecurityEnabled != 0, unchecked((int)connection.ReasonCode)));
                case WlanNotificationSource.ACM:
                    return new AutoConfigurationNotification(code, interfaceGuid);
                case WlanNotificationSource.MSM:
                    return new MediaSpecificNotification(code, interfaceGuid);
                case WlanNotificationSource.OneX when code == StatusChangedNotification.NotificationCode:
                    return new StatusChangedNotification(interfaceGuid);
                case WlanNotificationSource.OneX when code == AuthenticationRestartedNotification.NotificationCode:
                    return new AuthenticationRestartedNotification(interfaceGuid);
                case WlanNotificationSource.IHV:
                    return new IndependentHardwareVendorNotification(code, interfaceGuid);
                case WlanNotificationSource.HostedNetwork when code == HostedNetworkStateChangedNotification.NotificationCode:
                    return new HostedNetworkStateChangedNotification(interfaceGuid);
                case WlanNotificationSource.HostedNetwork when code == HostedNetworkPeerStateChangedNotification.NotificationCode:
                    return new HostedNetworkPeerStateChangedNotification(interfaceGuid);
                case WlanNotificationSource.HostedNetwork when code == HostedNetworkRadioStateChangedNotification.NotificationCode:
                    return new HostedNetworkRadioStateChangedNotification(interfaceGuid);
                case WlanNotificationSource.P2P:
                    return new WiFiDirectNotification(code, interfaceGuid);
                case WlanNotificationSource.DeviceService:
                    return new DeviceServiceNotification(code, interfaceGuid);
                default:
                    return new WlanNotification(source, code, interfaceGuid);
            }
        }
    }
}
