/*
 * Reference-counts a single native unicast address change registration that is shared by all
 * callers of Enable and Disable. It republishes each native callback as a managed event. The first
 * Enable registers with an unspecified address family, so both IPv4 and IPv6 changes are reported.
 * The Disable that brings the count back to zero disposes the handle. Each callback skips initial
 * notifications, refreshes non-delete rows with a fresh entry lookup, and then raises
 * UnicastIPAddressChanged with the row and its type.
 */
using System;
using System.Threading;
using System.ComponentModel;
using System.Globalization;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using NLog;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Networking;
using Foundation.Common.Interop;

namespace Foundation.Networking.UnicastIPAddress
{
    internal sealed class UnicastIPAddressNotificationSource :
        IUnicastIPAddressNotificationSource, IDisposable
    {
        #region Private Static Readonly Fields

        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        #endregion

        #region Construction

        public UnicastIPAddressNotificationSource()
        {
            // The delegate is kept in a field so that the instance handed to the native
            // registration stays referenced for as long as this object lives.
            CompletionCallback = HandleUnicastIPAddressChanged;
        }

        #endregion

        #region Private Readonly Fields

        private readonly Foundation.Common.Networking.UnicastIPAddress.UnicastIPAddressChangeCallback CompletionCallback;

        #endregion

        #region Private Fields

        private SafeHandle NotificationHandle;

        /// <summary>
        /// The number of outstanding <see cref="Enable"/> calls. The notification is registered
        /// while this count is above <c>0</c>.
        /// </summary>
        private long UseCount;

        #endregion

        #region Public Events

        public event EventHandler<UnicastIPAddressRowEventArgs> UnicastIPAddressChanged;

        #endregion

        #region Disposal

        public void Disable()
        {
            // For example, two Enable calls raise the count to 2. The first Disable leaves 1 and
            // keeps the registration, and the second reaches 0 and releases the handle.
            if (Interlocked.Decrement(ref UseCount) == 0)
            {
                NotificationHandle?.Dispose();
                NotificationHandle = null;
            }
        }

        public void Dispose()
        {
            NotificationHandle?.Dispose();
        }

        #endregion

        #region Public Methods

        public void Enable()
        {
            // Only the transition from 0 to 1 registers, so repeated Enable calls share one handle
            // instead of creating several registrations.
            if (Interlocked.Increment(ref UseCount) == 1)
            {
                NotificationHandle =
                    Foundation.Common.Networking.UnicastIPAddress.NotifyUnicastIPAddressChange(
                        AddressFamily.Unspecified, CompletionCallback, null, false);
            }
        }

        #endregion

        #region Private Methods

        private void HandleUnicastIPAddressChanged(
            IntPtr context, UnicastIPAddressRow row, MibNotificationType type)
        {
            Logger.Trace(CultureInfo.InvariantCulture, "{0}: {1} = {2}, {3} = {4}",
                nameof(HandleUnicastIPAddressChanged),
                nameof(row.InterfaceIndex), row.InterfaceIndex,
                nameof(type), type);

            // Initial notifications are dropped, so subscribers never receive that type.
            if (type == MibNotificationType.Initial)
            {
                return;
            }

            // Delete rows are published exactly as received, because the entry no longer exists to
            // be looked up.
            if (type != MibNotificationType.Delete)
            {
                /* If delete is called after GetUnicastIPAddressEntry then this will throw an
                 * exception (specifically error code 1168).
                 */
                try
                {
                    row = Foundation.Common.Networking.UnicastIPAddress.GetUnicastIPAddressEntry(row);
                }
                catch (Win32Exception ex) when ((Win32Error)ex.NativeErrorCode == Win32Error.ERROR_NOT_FOUND)
                {
                    /* An element has been removed from the list faster than we can ask about it,
                     * so there's nothing more to look up.
                     */
                }
            }

            // If the lookup failed with not-found, the original callback row is published
            // unchanged along with its notification type.
            UnicastIPAddressChanged.SafeInvoke(this, new UnicastIPAddressRowEventArgs(row, type));
        }

        #endregion
    }
}
