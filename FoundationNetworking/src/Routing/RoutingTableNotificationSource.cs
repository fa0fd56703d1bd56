/*
 * Mirrors the interface notification source for routing-table changes, raising RoutingTableChanged
 * with a route row and its notification type. Disable simply calls Dispose, which clears the
 * handle so Enable can register again. Error handling differs from the interface source: any
 * failure to re-read a route is logged at debug level. After such a failure, the event is raised
 * only when the error was ERROR_NOT_FOUND, and in that case it carries the notification's original
 * row.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Foundation.Common;
using Foundation.Common.Interop;
using Foundation.Common.Networking;
using JetBrains.Annotations;
using NLog;
using AddressFamily = System.Net.Sockets.AddressFamily;

namespace Foundation.Networking.Routing
{
  internal sealed class RoutingTableNotificationSource : IRoutingTableNotificationSource
  {
    private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

    private readonly RoutingTable.IPForwardChangeCallback changedCallback;
    private IDisposable notificationHandle;

    public RoutingTableNotificationSource() => changedCallback = HandleRoutingTableChanged;

    public event EventHandler<IPForwardRowEventArgs> RoutingTableChanged;

    public void Dispose()
    {
      notificationHandle?.Dispose();
      notificationHandle = null;
    }

    public void Disable() => Dispose();

    public void Enable() => notificationHandle = RoutingTable.NotifyRouteChange(AddressFamily.Unspecified, changedCallback, null, false);

    private void HandleRoutingTableChanged(IntPtr context, IPForwardRow row, MibNotificationType type)
    {
      Logger.Trace(CultureInfo.InvariantCulture,
                   "Row: {0}, Index: {1}, Notification type: {2}",
                   nameof(RoutingTable),
                   row.InterfaceIndex,
                   type);

      // Initial notifications are skipped, just as in the interface source.
      if (type == MibNotificationType.InitialNotification) return;

      var success = true;
      if (type != MibNotificationType.DeleteInstance)
      {
        try
        {
          row = RoutingTable.GetIPForwardEntry(row);
        }
        catch (Win32Exception ex)
        {
          Logger.Debug(ex, "Unable to get route information from notification");
          // For example, ERROR_NOT_FOUND leaves success true and the event fires with the
          // unrefreshed row, while any other error code sets it false and the notification is
          // dropped instead of thrown.
          success = (Win32Error) ex.NativeErrorCode == Win32Error.ERROR_NOT_FOUND;
        }
      }

      if (success)
      {
        RoutingTableChanged.SafeInvoke(this, new IPForwardRowEventArgs(row, type));
      }
    }
  }
}
