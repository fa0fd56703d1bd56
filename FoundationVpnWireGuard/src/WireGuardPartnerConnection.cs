/*
 * Represents one live WireGuard partner connection. The constructor builds the connection info,
 * creates a firewall rule producer if a feature allows it, and hooks the session's Error event.
 * Dispose undoes each of these steps. Callers see session errors only as a broken-connection
 * notification raised through the base class.
 */
using System.IO;
using Foundation.Annotations;
using Foundation.Sdk.Features;
using Foundation.Vpn.Partner;
using Foundation.Vpn.WireGuard.Firewall;
using Foundation.Vpn.WireGuard.Tunnel;
using NLog;
using UnifiedSDK.Tunnel.Model.Tunnel;

namespace Foundation.Vpn.WireGuard
{
    internal class WireGuardPartnerConnection : PartnerConnection
    {
        private readonly WireGuardPartnerConnectionInfo _connectionInfo;

        private readonly WireGuardFirewallRuleProducer _firewallRuleProducer;

        private readonly WireguardSessionProviderBase _session;

        private bool _disposed;

        public WireGuardPartnerConnection(ITunnelProvider tunnelProvider, ITunnelNotifications tunnelNotifications, WireGuardConnectionConfigurationBase attemptInfo, WireguardSessionProviderBase session, WireGuardConfiguration configuration, IWireGuardConsumeFirewallRules firewallRules, string serviceExePath, IFeatureManager featureManager)
            : base(tunnelProvider, tunnelNotifications)
        {
            Check.NotNull(featureManager, nameof(featureManager));
            _connectionInfo = new WireGuardPartnerConnectionInfo(tunnelProvider, tunnelNotifications, attemptInfo, configuration);
            _session = session;

            // Firewall rules are produced only while the full-tunnel-only feature is off.
            // Otherwise _firewallRuleProducer stays null, which the null-conditional call in
            // Dispose allows for.
            if (!featureManager.IsFeatureEnabled(BusinessFeatureKey.WireGuardFullTunnelOnlyConnect))
            {
                _firewallRuleProducer = new WireGuardFirewallRuleProducer(_connectionInfo.VirtualNetworkAdapterId, serviceExePath, firewallRules);
            }

            // The handler is hooked last, so it can only run once the info and the optional
            // producer are assigned.
            _session.Error += ErrorOccurred;
        }
        public override IVpnConnectionInfo Info => _connectionInfo;

        protected override ILogger Logger { get; } = LogManager.GetCurrentClassLogger();

        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // The handler is unhooked before the session is disposed, so an error raised
                    // during session teardown cannot report this connection as broken while it is
                    // being disposed.
                    _session.Error -= ErrorOccurred;
                    _session.Dispose();
                    _connectionInfo.Dispose();
                    _firewallRuleProducer?.Dispose();
                }

                _disposed = true;
            }

            base.Dispose(disposing);
        }

        private void ErrorOccurred(object sender, ErrorEventArgs e)
        {
            Logger.Trace("[{method}] [{sender}]", nameof(ErrorOccurred), sender);
            // Every session error is reported with true as the first argument, and only the
            // exception's message is passed on.
            InvokeBroken(this, new ConnectionBrokenEventArgs(true, e.GetException().Message));
        }
    }
}
