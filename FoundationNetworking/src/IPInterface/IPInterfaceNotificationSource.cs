/*
 * Wraps the native interface-change registration and re-raises each callback as an
 * IPInterfaceChanged event carrying a row and its notification type. Enable registers with an
 * unspecified address family, and Disable disposes the registration handle and clears it so that
 * Enable can register again. The callback ignores initial notifications. For adds and parameter
 * changes it re-reads the full row, while deletions pass through with the row exactly as the
 * notification delivered it. IPInterfaceRowEventArgs carries the row and type to subscribers.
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

namespace Foundation.Networking.IPInterface
{
  internal sealed class IPInterfaceNotificationSource : IIPInterfaceNotificationSource
  {
    private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Keeping the callback delegate in a field gives one instance that lives as long as this
    /// object, instead of a temporary delegate created on each Enable call.
    /// </summary>
    private readonly Common.Networking.IPInterface.IPInterfaceChangeCallback changedCallback;
    private IDisposable notificationHandle;

    public IPInterfaceNotificationSource() => changedCallback = HandleIPInterfaceChanged;

    /// <inheritdoc />
    public event EventHandler<IPInterfaceRowEventArgs> IPInterfaceChanged;

    public void Dispose() => notificationHandle?.Dispose();

    public void Disable()
    {
      notificationHandle?.Dispose();
      notificationHandle = null;
    }

    /// <inheritdoc />
    public void Enable() => notificationHandle = Common.Networking.IPInterface.NotifyIpInterfaceChange(AddressFamily.Unspecified, changedCallback, null, false);

    private void HandleIPInterfaceChanged(IntPtr context, IPInterfaceRow row, MibNotificationType type)
    {
      Logger.Trace(CultureInfo.InvariantCulture,
                   "Row: {0}, Index: {1}, Notification type: {2}",
                   "IPInterface",
                   row.InterfaceIndex,
                   type);

      // The initial notification sent on registration is dropped, so subscribers only see real
      // add, delete and change events.
      if (type == MibNotificationType.InitialNotification) return;

      if (type != MibNotificationType.DeleteInstance)
      {
        try
        {
          // Replaces the notification row with the current full row. If the interface is already
          // gone (ERROR_NOT_FOUND), the notification's own row is kept and still raised, while any
          // other Win32Exception propagates out of the callback.
          row = Common.Networking.IPInterface.GetInterface(row);
        }
        catch (Win32Exception ex) when ((Win32Error) ex.NativeErrorCode == Win32Error.ERROR_NOT_FOUND)
        {
          // Do nothing if the error code is win 32 error code not found.
        }
      }

      IPInterfaceChanged.SafeInvoke(this, new IPInterfaceRowEventArgs(row, type));
    }
  }

  public sealed class IPInterfaceRowEventArgs : EventArgs
  {
    private readonly IPInterfaceRow ipInterfaceRow;
    private readonly MibNotificationType type;

    internal IPInterfaceRowEventArgs([NotNull] IPInterfaceRow row, MibNotificationType type)
    {
      // A null row is rejected here, so subscribers can read IPInterfaceRow without a null check.
      ipInterfaceRow = Annotations.Check.NotNull(row, nameof(row));
      this.type = type;
    }

    public IPInterfaceRow IPInterfaceRow => ipInterfaceRow;

    public MibNotificationType Type => type;
  }
}
