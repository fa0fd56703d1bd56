/*
 * Turns VPN connection events into in-app toasts and system notifications. Initialize subscribes
 * three handlers and Dispose removes them, so nothing is shown outside that window. When the
 * connection reaches Connected, a system notification names the primary network. When connecting
 * fails, the failure is mapped to a message key that is toasted, with a system notification added
 * only when the reason counts as automatic. A broken connection is always both toasted and raised
 * as a system notification.
 */
namespace Suite.Client.Vpn.Presentation.Notifications
{
    using Foundation.Annotations;
    using Foundation.Common;
    using Foundation.Composition;
    using Foundation.Networking;
    using Foundation.Sdk.Presentation.ViewModels.Tracking;
    using Foundation.SystemNotifications;
    using Suite.Client.Presentation.ViewModels.Toasts;
    using Suite.Client.Vpn.Connection;
    using System;

    /// <summary>
    /// Listens to connection events and conditionally toasts them in the app and raises system notifications.
    /// </summary>
    internal sealed class ConnectionNotificationService : IContainerScopeService, IDisposable
    {
        private readonly IConnectionNotify connectionNotify;
        private readonly IMessageToastService messageToastService;
        private readonly IVpnSystemNotificationManager notificationManager;
        private readonly IConnectionStateInfo connectionStateInfo;
        private readonly IPrimaryNetworkInformation primaryNetworkInformation;

        public ConnectionNotificationService(IConnectionNotify connectionNotify, IMessageToastService messageToastService, IVpnSystemNotificationManager notificationManager, IConnectionStateInfo connectionStateInfo, IPrimaryNetworkInformation primaryNetworkInformation)
        {
            this.connectionNotify = Check.NotNull(connectionNotify, nameof(connectionNotify));
            this.messageToastService = Check.NotNull(messageToastService, nameof(messageToastService));
            this.notificationManager = Check.NotNull(notificationManager, nameof(notificationManager));
            this.connectionStateInfo = Check.NotNull(connectionStateInfo, nameof(connectionStateInfo));
            this.primaryNetworkInformation = Check.NotNull(primaryNetworkInformation, nameof(primaryNetworkInformation));
        }

        /// <inheritdoc/>
        public void Initialize()
        {
            // Each call adds the handlers again, so calling Initialize twice without Dispose would
            // make every event produce duplicate toasts and notifications.
            this.connectionNotify.FailedToConnect += this.OnFailedToConnect;
            this.connectionNotify.ConnectionBroken += this.OnConnectionBroken;
            this.connectionStateInfo.StateChanged += this.OnConnectionStateChanged;
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            // Removing a handler that was never added has no effect, so Dispose also works if
            // Initialize never ran.
            this.connectionNotify.FailedToConnect -= this.OnFailedToConnect;
            this.connectionNotify.ConnectionBroken -= this.OnConnectionBroken;
            this.connectionStateInfo.StateChanged -= this.OnConnectionStateChanged;
        }

        private void OnConnectionStateChanged(object sender, ValueEventArgs<ConnectionState> e)
        {
            // Every state other than Connected is ignored. The network name is read when the event
            // fires, not when the service is built.
            if (e.Value == ConnectionState.Connected)
                SystemNotificationHelper.Show(this.notificationManager.CreateNotificationBuilder()
                        .AddText("Vpn_Connected")
                        .AddText(this.primaryNetworkInformation.Name)
                        .SetKey("Vpn_Connected", "Network"));
        }

        private void OnFailedToConnect(object sender, FailedToConnectEventArgs e)
        {
            // Maps the failure to a message key. For example, CertificateExpired gives
            // "Notifications_Connected_CertificateExpired", and any failure not listed falls to
            // the Unknown key. DeactivatedVpnCore maps to null, which suppresses all output for
            // that failure.
            string? toast = e.Failure switch
            {
                ConnectionFailure.CertificateOrToken => "Notifications_Connected_CertificateOrToken",
                ConnectionFailure.CertificateExpired => "Notifications_Connected_CertificateExpired",
                ConnectionFailure.CertificateIllegible => "Notifications_Connected_CertificateIllegible",
                ConnectionFailure.CertificateRevoked => "Notifications_Connected_CertificateRevoked",
                ConnectionFailure.CertificateReplaced => "Notifications_Connected_CertificateReplaced",
                ConnectionFailure.CertificateNotConfirmed => "Notifications_Connected_CertificateNotConfirmed",
                ConnectionFailure.CertificateQuotaExceeded => "Notifications_Connected_CertificateQuotaExceeded",
                ConnectionFailure.CertificateMigration => "Notifications_Connected_CertificateMigration",
                ConnectionFailure.DeactivatedVpnCore => null,
                _ => "Notifications_Connected_Unknown",
            };

            // A null key skips both the toast and the system notification.
            if (toast != null)
            {
                // Shown as an error toast with its icon.
                this.messageToastService.Show(toast, true, ToastClasses.Notification, true);

                // Failures whose reason is not automatic appear only as the in-app toast.
                if (e.Reason.IsAutomatic())
                    SystemNotificationHelper.Show(this.notificationManager.CreateNotificationBuilder()
                        .AddText(toast)
                        .SetKey("VpnConnect_Error", "ToastClasses:" + ToastClasses.Notification));
            }
        }

        private void OnConnectionBroken(object sender, EventArgs e)
        {
            // The same key serves as both the toast text and the system notification text.
            const string text = "ToastMessages_ConnectionBroken";

            // This toast uses the VpnConnect class and passes false as the last argument, where a
            // failed connect passes true.
            this.messageToastService.Show(text, true, ToastClasses.VpnConnect, false);

            // Unlike a failed connect, this system notification is raised whatever caused the
            // break.
            SystemNotificationHelper.Show(this.notificationManager.CreateNotificationBuilder()
                .AddText(text)
                .SetKey("VpnBroken", "ToastClasses:" + ToastClasses.VpnConnect));
        }
    }
}
