/*
 * Forwards VPN connection failures to the diagnostics launcher as error reports. Initialize
 * subscribes to the session events' FailedToConnect and Dispose unsubscribes, so reports can only
 * be sent after Initialize has run. Each failure must pass two checks before it is reported: the
 * protocol must be WireGuard and the feature flag must be on.
 */
using System;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Diagnostics.Launcher;
using Foundation.Sdk.Features;
using Foundation.Vpn;
using Suite.Service.Vpn.Features;


namespace Suite.Service.Vpn.Reporting
{
    internal class VpnConnectFailedReportingService : IContainerScopeService, IDisposable
    {
        private readonly IVpnSessionEvents _vpnSessionEvents;
        private readonly IFeatureManager _featureManager;
        private readonly IDiagnosticsLauncher _diagnosticsLauncher;

        public VpnConnectFailedReportingService([NotNull] IVpnSessionEvents vpnSessionEvents,
            [NotNull] IFeatureManager featureManager,
            [NotNull] IDiagnosticsLauncher diagnosticsLauncher)
        {
            Check.NotNull(vpnSessionEvents, nameof(vpnSessionEvents));
            Check.NotNull(featureManager, nameof(featureManager));
            Check.NotNull(diagnosticsLauncher, nameof(diagnosticsLauncher));

            _vpnSessionEvents = vpnSessionEvents;
            _featureManager = featureManager;
            _diagnosticsLauncher = diagnosticsLauncher;
        }


        public void Initialize()
        {
            _vpnSessionEvents.FailedToConnect += OnFailedToConnect;
        }

        public void Dispose()
        {
            _vpnSessionEvents.FailedToConnect -= OnFailedToConnect;
        }

        
        private void OnFailedToConnect(object sender, FailedToConnectEventArgs e)
        {
            // The comparison ignores case, so "wireguard" also passes; a null Protocol compares
            // unequal and the event is dropped.
            if (!string.Equals(e.Protocol, "WireGuard", StringComparison.OrdinalIgnoreCase))
                return;

            // The flag is read on every event, so switching it takes effect without resubscribing.
            if (!_featureManager.IsFeatureEnabled(Features.VpnFeatures.VpnConnectFailedReport))
                return;

            _diagnosticsLauncher.ReportErrorAsync(e.Exception);
        }
    }
}
