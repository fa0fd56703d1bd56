/*
 * Shows a system notification warning that the primary network is not secure while the user is
 * signed in and the VPN is not connected, and removes it once that stops being true. Every watched
 * change (network, VPN state, sign-in) calls ProcessSecureState with a tag naming its source. That
 * method decides under one lock whether to show or remove the warning, and tracks what is on
 * screen in a single flag. The warning's connect button leads through OnActivated to ConnectVpn,
 * which shows a progress notification under the same key pair and calls the connection service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Foundation.Common;
using Foundation.Networking;
using Foundation.SystemNotifications;
using Foundation.Vpn;
using Suite.Client.Vpn.Connection;
using Suite.Client.Vpn.Settings;
using Suite.Common.Account;
using Foundation.Annotations;
using Suite.Client.Account;
using Foundation.Composition;
using Foundation.Common.Extensions;
using Foundation.Sdk.Presentation;
using Foundation.Sdk.Presentation.ViewModels;

namespace Suite.Client.Vpn.Presentation.Notifications
{
    internal sealed class UnsecureNetworkNotifierService : IContainerScopeService, IDisposable
    {
        private readonly IPrimaryNetworkInformation primaryNetworkInformation;
        private readonly INetworkSecuritySettings securitySettings;
        private readonly IConnectionStateInfo connectionStateInfo;
        private readonly IConnectionService connectionService;
        private readonly IVpnSystemNotificationManager notificationManager;
        private readonly IAuthStateService authStateService;
        /// <summary>
        /// Holds the two property bindings made in Initialize; the capacity of 2 matches them.
        /// </summary>
        private readonly List<IDisposable> disposables;
        private readonly Object syncObject;
        /// <summary>
        /// True once the warning has been shown and not yet removed; read and written only while
        /// holding syncObject.
        /// </summary>
        private Boolean notificationRequested;

        public UnsecureNetworkNotifierService(IPrimaryNetworkInformation primaryNetworkInformation,
            INetworkSecuritySettings securitySettings, IConnectionStateInfo connectionStateInfo,
            IConnectionService connectionService, IVpnSystemNotificationManager notificationManager,
            IAuthStateService authStateService)
        {
            syncObject = new Object();
            this.primaryNetworkInformation = Check.NotNull(primaryNetworkInformation, nameof(primaryNetworkInformation));
            this.securitySettings = Check.NotNull(securitySettings, nameof(securitySettings));
            this.connectionStateInfo = Check.NotNull(connectionStateInfo, nameof(connectionStateInfo));
            this.connectionService = Check.NotNull(connectionService, nameof(connectionService));
            this.notificationManager = Check.NotNull(notificationManager, nameof(notificationManager));
            this.authStateService = Check.NotNull(authStateService, nameof(authStateService));
            disposables = new List<IDisposable>(2);
        }

        public void Initialize()
        {
            // Runs the check once before subscribing, so a network that is already unsecure gets a
            // warning; with Unknown this happens only if the VPN state is Disconnected.
            ProcessSecureState(Library.Unknown);
            notificationManager.OnActivated += OnActivated;
            connectionStateInfo.StateChanged += OnConnectionStateChanged;
            authStateService.AuthStateChanged += OnAuthStateChanged;

            // Both the security and the connected flags feed the same check, so losing the network
            // or the network becoming secure removes a shown warning.
            disposables.Add(primaryNetworkInformation.Bind(_ => _.IsSecure, () => OnNetworkStateChanged()));
            disposables.Add(primaryNetworkInformation.Bind(_ => _.IsConnectedToNetwork, () => OnNetworkStateChanged()));
        }

        public void Dispose()
        {
            notificationManager.OnActivated -= OnActivated;
            connectionStateInfo.StateChanged -= OnConnectionStateChanged;
            authStateService.AuthStateChanged -= OnAuthStateChanged;
            // Disposing the bindings stops the network callbacks; the three unsubscriptions above
            // mirror the subscriptions in Initialize.
            disposables.DisposeAll();
        }

        private void OnConnectionStateChanged(object sender, ValueEventArgs<ConnectionState> e)
        {
            ProcessSecureState(Library.VpnState);
        }

        private void OnActivated(object sender, SystemNotificationActivatedEventArgs e)
        {
            // FirstOrDefault yields a default pair when no argument has this key, so comparing
            // against the default tells whether the activation came from the warning's connect
            // button, whose argument dictionary carries this key.
            if (!default(KeyValuePair<String, String>).Equals(e.Argument.FirstOrDefault(_ => _.Key.Equals("Connect to VPN server", StringComparison.Ordinal))))
            {
                // The returned task is not awaited, so Handeled is set as soon as ConnectVpn
                // reaches its first await.
                ConnectVpn();
                e.Handeled = true;
            }
        }

        private void OnAuthStateChanged(object sender, ValueEventArgs<AuthStateChangedData> e)
        {
            ProcessSecureState(Library.AuthState);
        }

        private async Task ConnectVpn()
        {
            // The progress notification uses the same key pair as the warning, so both
            // RemoveNotification calls below target it.
            SystemNotificationHelper.Show(notificationManager
                .CreateNotificationBuilder()
                .AddText("Connecting to VPN server")
                .AddText(primaryNetworkInformation.Name)
                .SetKey("Trusted-network", "suppress-notification")
                .AddProgressBar("vpn-connecting", null, null, null)
                .SetAudio(null));

            try
            {
                await connectionService.ConnectAsync(VpnConnectionReason.Tray).ConfigureAwait(false);
            }
            catch (Exception)
            {
                // A failed attempt clears the progress view and lets the warning be shown again.
                notificationManager.RemoveNotification("Trusted-network", "suppress-notification");
                lock (syncObject)
                {
                    notificationRequested = false;
                }

                // With Unknown the warning comes back only if the network is still unsecure, the
                // user is authorized and the VPN state is Disconnected.
                ProcessSecureState(Library.Unknown);
                return;
            }

            // Runs after ConnectAsync completes. The resulting state
            // change also goes through ProcessSecureState.
            notificationManager.RemoveNotification("Trusted-network", "suppress-notification");
        }

        private void ProcessSecureState(Library library)
        {
            lock (syncObject)
            {
                // All four must hold for a warning to be considered; otherwise the else branch
                // removes any shown warning and clears the flag.
                if (primaryNetworkInformation.IsConnectedToNetwork
                    && !primaryNetworkInformation.IsSecure
                    && connectionStateInfo.State != ConnectionState.Connected
                    && authStateService.AuthState.IsAuthorized())
                {
                    // && binds tighter than ||, so this reads as (NetworkState or AuthState, with
                    // SecureWirelessConnections off) or (VpnState or Unknown, with the VPN
                    // Disconnected). For example, a VPN change to Connecting passes the outer test
                    // but not this one, so nothing is shown or removed and the flag keeps its
                    // value.
                    if ((library == Library.NetworkState || library == Library.AuthState)
                        && !securitySettings.SecureWirelessConnections || (library== Library.VpnState || library==Library.Unknown)
                        && connectionStateInfo.State == ConnectionState.Disconnected)
                    {
                        // Keeps a second warning from being shown while one is already up.
                        if (!notificationRequested)
                        {
                            var builder =
                            notificationManager.CreateNotificationBuilder()
                                .AddText(primaryNetworkInformation.Name)
                                .AddText(" is not secure")
                                .SetKey("Trusted-network", "suppress-notification")
                                .SetDuration(TimeSpan.FromMinutes(1)).
                                AddButton("Connect to VPN server", new Dictionary<String, String>
                                {
                                    {"Connect to VPN server", null}, {"abc", null}
                                }, new SystemNotificationButtonSettings
                                {
                                    ActivationType =
                                    SystemNotificationButtonAfterActivationType.PendingUpdate
                                });

                            // The Dismiss button carries an empty argument dictionary, so
                            // OnActivated finds no connect key and leaves the activation
                            // unhandled.
                            SystemNotificationHelper.Show(builder.AddButton("Dismiss", new Dictionary<String, String>(), new SystemNotificationButtonSettings
                            {
                                ButtonType = SystemNotificationButtonType.Dismiss
                            }));

                            notificationRequested = true;
                            return;
                        }
                    }
                }
                else
                {
                    if (notificationRequested)
                    {
                        // Reuses the key pair set on the builder above, which also matches the
                        // progress notification from ConnectVpn.
                        notificationManager.RemoveNotification("Trusted-network", "suppress-notification");
                        notificationRequested = false;
                    }
                }
            }
        }

        private void OnNetworkStateChanged()
        {
            ProcessSecureState(Library.NetworkState);
        }

        /// <summary>
        /// Names the source of a change; ProcessSecureState uses it to pick which extra condition
        /// gates the warning.
        /// </summary>
        private enum Library
        {
            VpnState,
            NetworkState,
            Unknown,
            AuthState
        }
    }
}
