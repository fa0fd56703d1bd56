/*
 * Wraps a native WLAN client that is opened lazily on first use, and turns its notification
 * callbacks into the NotificationArrived event. Every public query first gets the client through
 * TryGetWlanClient. When opening failed, the Lazy caches null, so each later call returns null,
 * false or an empty sequence instead of throwing. Enable and Disable share a counter: Enable
 * registers the sources chosen by the configuration only when the counter reaches 1, and Disable
 * registers no sources only when it reaches 0. Stopped-service errors are logged as warnings,
 * while other COM and Win32 errors are also reported through ExceptionPolicy.
 */
using Foundation.Annotations;

using NLog;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Threading;

using Foundation.Common;
using Foundation.Common.Diagnostics;
using Foundation.Common.Networking;
using Foundation.Common.Networking.Wireless;
using Foundation.Common.Networking.Wireless.Notification;
using Foundation.Common.Interop;

namespace Foundation.Networking.Wireless
{
    internal sealed class WlanService : IWlanService, IDisposable
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        private readonly IWlanServiceConfiguration _configuration;

        /// <summary>
        /// Held in a field so the same delegate instance is passed to both the Enable and Disable
        /// registrations and stays referenced for the lifetime of this service.
        /// </summary>
        private readonly Wlan.WlanNotificationCallback _callback;

        /// <summary>
        /// Opened on the first Value access with thread-safe initialization, so concurrent first
        /// calls open a single client. A null result from a failed open stays cached for the life
        /// of the service.
        /// </summary>
        private readonly Lazy<WlanClient> _client;

        /// <summary>
        /// Changed only with Interlocked, so just the transitions to 1 and to 0 touch native
        /// registration. Example: Enable, Enable, Disable gives 1, 2, 1 and registers once; a
        /// Disable from 0 gives -1 and does nothing.
        /// </summary>
        private long _disableCount;
        private bool _disposed;

        public WlanService(IWlanServiceConfiguration wlanServiceConfiguration)
        {
            _configuration = Check.NotNull(wlanServiceConfiguration, nameof(wlanServiceConfiguration));
            _client        = new Lazy<WlanClient>(InitializeWlanClient, true);
            _callback      = HandleWlanNotification;
        }

        /// <summary>
        /// Returns null for a missing native library, a stopped or unavailable WLAN service, or a
        /// COM or Win32 failure. Only the COM and Win32 case is also reported; any other
        /// ExternalException propagates to whoever reads the Lazy's Value.
        /// </summary>
        private static WlanClient InitializeWlanClient()
        {
            try
            {
                return Wlan.OpenClient();
            }
            catch (DllNotFoundException ex)
            {
                //Happens if np suitable Wlan.dll present (e.g. WinXp without SP2 or
                //oder windows versions like NT4.0 or win2k)
                Logger.Error(ex);
            }
            catch (ExternalException ex) when (IsServiceStopped(ex))
            {
                // Filters are tried in order, so a Win32Exception with a stopped-service code is
                // only warned about and never reaches the reporting clause below.
                Logger.Warn(ex);
            }
            catch (ExternalException ex) when (IsCriticalExternalException(ex))
            {
                Logger.Error(ex);
                ExceptionPolicy.ReportException(ex);
            }

            return null;
        }

        /// <summary>
        /// Matches any COMException or Win32Exception. Every caller checks IsServiceStopped first,
        /// so the Win32 errors that reach this check carry other codes.
        /// </summary>
        private static bool IsCriticalExternalException(ExternalException e) => e is COMException or Win32Exception;

        /// <summary>
        /// True only for a Win32Exception whose native code is one of the three listed; any other
        /// ExternalException falls through to the critical check.
        /// </summary>
        private static bool IsServiceStopped(ExternalException e)
            => e is Win32Exception w32 && w32.NativeErrorCode is (int) Win32Error.ERROR_SERVICE_NOT_ACTIVE
                                        or (int) Win32Error.ERROR_INVALID_STATE
                                        or (int) Win32Error.ERROR_NOT_FOUND;

        public event ValueEventHandler<WlanNotification> NotificationArrived;

        public void Disable()
        {
            // Acts only when this call brings the counter to exactly 0. Virtual-station
            // notifications are turned off, and then the callback is registered with no sources.
            // Errors are logged here but, unlike in Enable, not reported.
            if (Interlocked.Decrement(ref _disableCount) == 0)
            {
                try
                {
                    if (!TryGetWlanClient(out WlanClient wlanClient))
                    {
                        return;
                    }

                    wlanClient.RegisterVirtualStationNotification(false);
                    wlanClient.RegisterNotification(
                        WlanNotificationSource.None,
                        true,
                        _callback,
                        nameof(HandleWlanNotification));
                }
                catch (Exception e)
                {
                    Logger.Error(
                        e,
                        CultureInfo.InvariantCulture,
                        "{Context} has thrown an exception. Exception: {Exception}",
                        nameof(WlanService),
                        nameof(IWlanService.Disable));
                }
            }
        }

        public void Dispose()
        {
            if (!_disposed)
            {
                // A service whose client was never created returns without opening one, so
                // disposing an unused service does no native work.
                if (!_client.IsValueCreated)
                {
                    return;
                }

                if (!TryGetWlanClient(out WlanClient wlanClient))
                {
                    return;
                }

                // A failure while turning off virtual-station notifications is logged and still
                // lets the client be disposed below.
                try
                {
                    wlanClient.RegisterVirtualStationNotification(false);
                }
                catch (ExternalException ex)
                {
                    Logger.Error(
                        ex,
                        "Exception occured during {Context}.",
                        nameof(IDisposable.Dispose));
                }

                wlanClient.Dispose();
                // Set only after the client is disposed, so a second Dispose call does nothing.
                _disposed = true;
            }
        }

        public void Enable()
        {
            // Only the call that raises the counter from 0 to 1 registers. It enables
            // virtual-station notifications first, then registers the sources built from the
            // configuration. Failures are logged and reported.
            if (Interlocked.Increment(ref _disableCount) == 1)
            {
                try
                {
                    if (!TryGetWlanClient(out WlanClient wlanClient))
                    {
                        return;
                    }

                    wlanClient.RegisterVirtualStationNotification(true);
                    wlanClient.RegisterNotification(
                        GetNotificationSourceForServiceConfiguration(),
                        true,
                        _callback,
                        nameof(HandleWlanNotification));
                }
                catch (Exception e)
                {
                    Logger.Error(
                        e,
                        CultureInfo.InvariantCulture,
                        "{Context} has threw an excepiton. Excepiton: {Exception}",
                        nameof(WlanService),
                        nameof(IWlanService.Enable));
                    ExceptionPolicy.ReportException(e);
                }
            }
        }

        public WlanAdapterInfo GetActiveWlanAdapterInfo()
        {
            if (!TryGetWlanClient(out WlanClient wlanClient))
            {
                return null;
            }

            try
            {
                // Takes the first entry whose IsConnected is set.
                WlanConnectionInfo connectionInfo =
                    wlanClient.EnumerateWirelessConnectionInfo()
                               .FirstOrDefault(connection => connection.IsConnected);
                // A null profile name gives null rather than an adapter info.
                return connectionInfo.ProfileName != null
                           ? new WlanAdapterInfo(connectionInfo.ProfileName, connectionInfo.IsSecure)
                           : null;
            }
            catch (ExternalException ex) when (IsServiceStopped(ex))
            {
                Logger.Warn(
                    CultureInfo.InvariantCulture,
                    "{Context} failed because the WLAN service is stopped. Exception: {Exception}",
                    ex.Message);
            }
            catch (ExternalException ex) when (IsCriticalExternalException(ex))
            {
                Logger.Error(
                    ex,
                    "{Context} threw an {Exception}");
                ExceptionPolicy.ReportException(ex);
            }

            return null;
        }

        public WlanAdapterInfo GetWlanAdapterInfo(Guid interfaceId)
        {
            if (!TryGetWlanClient(out WlanClient wlanClient))
            {
                return null;
            }

            try
            {
                WlanConnectionInfo connectionInfo = wlanClient.QueryWirelessConnectionInfo(interfaceId);
                // Unlike GetActiveWlanAdapterInfo, the profile name is not checked, so an adapter
                // info is built from whatever the query returned.
                return new WlanAdapterInfo(connectionInfo.ProfileName, connectionInfo.IsSecure);
            }
            catch (ExternalException ex) when (IsServiceStopped(ex))
            {
                Logger.Warn(
                    CultureInfo.InvariantCulture,
                    "{Context} failed because the WLAN service is stopped. Exception: {Exception}",
                    interfaceId,
                    ex.Message);
            }
            catch (ExternalException ex) when (IsCriticalExternalException(ex))
            {
                Logger.Error(
                    ex,
                    CultureInfo.InvariantCulture,
                    "{Context} for {InterfaceId} has threw an {Exception}",
                    interfaceId);
                ExceptionPolicy.ReportException(ex);
            }

            return null;
        }

        public IEnumerable<WlanConnectionInfo> EnumerateWirelessConnectionInfo()
        {
            // Starts as an empty sequence, so a missing client or a caught failure returns an
            // empty sequence rather than null.
            IEnumerable<WlanConnectionInfo> connections = Enumerable.Empty<WlanConnectionInfo>();
            if (!TryGetWlanClient(out WlanClient wlanClient))
            {
                return connections;
            }

            try
            {
                return wlanClient.EnumerateWirelessConnectionInfo();
            }
            catch (ExternalException ex) when (IsServiceStopped(ex))
            {
                Logger.Warn(
                    CultureInfo.InvariantCulture,
                    "{Context} failed because the WLAN service is stopped. Exception: {Exception}",
                    ex.Message);
            }
            catch (ExternalException ex) when (IsCriticalExternalException(ex))
            {
                Logger.Error(
                    ex,
                    "{Context} has threw an {Exception}");
                ExceptionPolicy.ReportException(ex);
            }

            return connections;
        }

        public bool TryQueryWirelessConnectionInfo(Guid interfaceGuid, out WlanConnectionInfo connectionInfo)
        {
            Logger.Trace(
                "{Context} is called with {Parameter}.",
                nameof(WlanService.TryQueryWirelessConnectionInfo),
                nameof(interfaceGuid),
                interfaceGuid);

            // Assigned before any early return so the out parameter is set on every path. A false
            // result means it holds the default value.
            connectionInfo = default;
            if (!TryGetWlanClient(out WlanClient wlanClient))
            {
                return false;
            }

            try
            {
                connectionInfo = wlanClient.QueryWirelessConnectionInfo(interfaceGuid);
                return true;
            }
            catch (ExternalException ex) when (IsServiceStopped(ex))
            {
                Logger.Warn(
                    CultureInfo.InvariantCulture,
                    "{Context} failed because the WLAN service is stopped. Exception: {Exception}",
                    ex.Message);
            }
            catch (ExternalException ex) when (IsCriticalExternalException(ex))
            {
                Logger.Error(
                    ex,
                    "{Context} threw an {Exception}");
                ExceptionPolicy.ReportException(ex);
            }

            return false;
        }

        private bool TryGetWlanClient(out WlanClient client)
        {
            // Reading Value triggers the one-time open on the first call. Later calls reuse the
            // cached client or the cached null.
            client = _client.Value;
            return client is not null;
        }

        /// <summary>
        /// Receives notifications through the delegate stored in _callback and forwards each one to
        /// NotificationArrived. The context pointer is not used.
        /// </summary>
        private void HandleWlanNotification(WlanNotification notificationData, IntPtr context)
        {
            Logger.Trace(
                CultureInfo.InvariantCulture,
                "{Context} has caught notificationData of type {Type}. Emitting event.",
                nameof(HandleWlanNotification),
                notificationData.GetType().Name);
            NotificationArrived.SafeEmit(this, notificationData);
        }

        private WlanNotificationSource GetNotificationSourceForServiceConfiguration()
        {
            // Adds one flag for each enabled configuration switch. With every switch off the
            // result is None, the same source set Disable registers. Example: if only the ACM and
            // MSM switches are on, the result is ACM | MSM.
            WlanNotificationSource flags = WlanNotificationSource.None;
            if (_configuration.RaiseOneXNotifications)
            {
                flags |= WlanNotificationSource.OneX;
            }

            if (_configuration.RaiseACMNotifications)
            {
                flags |= WlanNotificationSource.ACM;
            }

            if (_configuration.RaiseMSMNotifications)
            {
                flags |= WlanNotificationSource.MSM;
            }

            if (_configuration.RaiseSecurityNotifications)
            {
                flags |= WlanNotificationSource.Security;
            }

            if (_configuration.RaiseIHVNotifications)
            {
                flags |= WlanNotificationSource.IHV;
            }

            if (_configuration.RaiseHnwkNotifications)
            {
                flags |= WlanNotificationSource.HostedNetwork;
            }

            if (_configuration.RaiseWFDNotifications)
            {
                flags |= WlanNotificationSource.P2P;
            }

            if (_configuration.RaiseDeviceServiceNotifications)
            {
                flags |= WlanNotificationSource.DeviceService;
            }

            return flags;
        }
    }
}
