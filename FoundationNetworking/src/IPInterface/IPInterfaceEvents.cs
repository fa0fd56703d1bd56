/*
 * Turns raw interface-change notifications from a notification source into three typed events:
 * added, changed and removed. The constructor subscribes to the source before enabling it, and
 * Dispose disables the source before unsubscribing and does nothing after its first call. Each
 * notification is routed by its type to exactly one event, and any other type throws.
 */
using System;
using Foundation.Common;
using Foundation.Common.Networking;
using JetBrains.Annotations;

namespace Foundation.Networking.IPInterface
{
  internal sealed class IPInterfaceEvents : IIPInterfaceEvents
  {
    private bool disposed;

    public IPInterfaceEvents([NotNull] IIPInterfaceNotificationSource source)
    {
      Source = Annotations.Check.NotNull(source, nameof(source));
      // Subscribing before Enable means no notification can arrive while the handler is not yet
      // attached.
      Source.IPInterfaceChanged += HandleIPInterfaceChanged;
      Source.Enable();
    }

    /// <inheritdoc />
    public event ValueEventHandler<IPInterfaceRow> RowAdded;

    /// <inheritdoc />
    public event ValueEventHandler<IPInterfaceRow> RowChanged;

    /// <inheritdoc />
    public event ValueEventHandler<IPInterfaceRow> RowRemoved;

    private IIPInterfaceNotificationSource Source { get; }

    public void Dispose()
    {
      if (disposed) return;

      Source.Disable();
      Source.IPInterfaceChanged -= HandleIPInterfaceChanged;

      disposed = true;
    }

    private void HandleIPInterfaceChanged(object sender, IPInterfaceRowEventArgs e)
    {
      ValueEventHandler<IPInterfaceRow> handler;
      switch (e.Type)
      {
        case MibNotificationType.AddInstance:
          handler = RowAdded;
          break;
        case MibNotificationType.DeleteInstance:
          handler = RowRemoved;
          break;
        case MibNotificationType.ParameterNotification:
          handler = RowChanged;
          break;
        default:
          // The shown source returns early on InitialNotification, so from it only the three
          // mapped types reach this switch.
          throw new NotImplementedException($"Unknown MibNotificationType: {e.Type}");
      }

      handler.SafeEmit(this, e.IPInterfaceRow);
    }
  }
}
