using System;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using NLog;
using UnifiedSDK.Core.Model.Enums;
using UnifiedSDK.Tunnel.Model.Common;
using UnifiedSDK.Tunnel.Model.Tunnel;

namespace Foundation.Vpn.Partner
{
    /// <summary>
    /// A connection made through the partner SDK's tunnel: disconnecting stops the tunnel, and the
    /// tunnel dropping to Disconnected without being asked raises Broken.
    /// </summary>
    public abstract class PartnerConnection : IVpnConnection
    {
        private readonly ITunnelProvider tunnelProvider;
        private readonly ITunnelNotifications notifications;
        private bool disconnecting;
        private bool disposed;

        protected PartnerConnection([NotNull] ITunnelProvider tunnelProvider, [NotNull] ITunnelNotifications notifications)
        {
            this.tunnelProvider = Check.NotNull(tunnelProvider, nameof(tunnelProvider));
            this.notifications = Check.NotNull(notifications, nameof(notifications));

            // Subscribed from construction, so a drop before any call still raises Broken; Dispose
            // unsubscribes.
            this.notifications.StateChanged += OnTunnelStateChanged;
        }

        public event EventHandler<ConnectionBrokenEventArgs> Broken;

        public abstract IVpnConnectionInfo Info { get; }

        protected abstract ILogger Logger { get; }

        public virtual async Task DisconnectAsync(Reason reason)
        {
            // A null reason is allowed; it logs as no name.
            Logger.Trace("Disconnecting the partner tunnel: {0}", reason?.Name);
            // Set before stopping, so the Disconnected state the stop causes is not raised as
            // Broken. It is never reset, so one object serves one connection.
            disconnecting = true;
            await tunnelProvider.StopTunnelAsync(false).ConfigureAwait(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // No finalizer is declared here; this covers derived classes that add one.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                notifications.StateChanged -= OnTunnelStateChanged;
                (Info as IDisposable)?.Dispose();
            }

            // Set on both paths, so a second call returns at once.
            disposed = true;
        }

        /// <summary>
        /// Lets derived classes raise Broken, since an event can only be invoked by its declaring
        /// class.
        /// </summary>
        protected void InvokeBroken(object sender, ConnectionBrokenEventArgs e)
        {
            Broken?.Invoke(sender, e);
        }

        private void OnTunnelStateChanged(object sender, StateChangedEventArgs e)
        {
            // Only Disconnected counts as a break; other states are ignored.
            if (e.State == OperationalState.Disconnected && !disconnecting)
            {
                InvokeBroken(this, new ConnectionBrokenEventArgs(true, "The tunnel disconnected."));
            }
        }
    }
}
