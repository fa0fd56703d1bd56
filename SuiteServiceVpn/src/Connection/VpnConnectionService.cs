/*
 * Drives VPN connect and disconnect and keeps the related persisted values in step: the connected
 * flag, the chosen location, the recent locations list and whether the user connected by hand.
 * Connecting picks the first protocol reported as supported, runs the connect command and only
 * then records state, while disconnecting clears the flags before running the disconnect command.
 * Engine state changes from IVpnStateInfo are translated with ToRpc and raised again as
 * ConnectionStateChanged until Dispose detaches the handler.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Data;
using Foundation.Rpc;
using Foundation.Vpn;
using Foundation.Vpn.Commands;
using ConnectionState = Suite.Common.Vpn.ConnectionState;


namespace Suite.Service.Vpn.Connection
{
    internal sealed class VpnConnectionService : IVpnConnectionService, IDisposable
    {
        public event EventHandler<ValueEventArgs<ConnectionState>> ConnectionStateChanged;

        /// <summary>
        /// Read from the state source on each access, so it is never stale; a state ToRpc does not
        /// map throws InvalidEnumArgumentException here.
        /// </summary>
        public ConnectionState ConnectionState => _vpnStateInfo.State.ToRpc();

        public VpnConnectionService(
            IVpnStateInfo vpnStateInfo,
            IVpnConnectCommand vpnConnectCommand,
            IVpnDisconnectCommand vpnDisconnectCommand,
            IVpnProtocols vpnProtocols,
            IValueProviderCatalog valueProviderCatalog)
        {
            Check.NotNull(vpnStateInfo, nameof(vpnStateInfo));
            Check.NotNull(vpnConnectCommand, nameof(vpnConnectCommand));
            Check.NotNull(vpnDisconnectCommand, nameof(vpnDisconnectCommand));
            Check.NotNull(vpnProtocols, nameof(vpnProtocols));
            Check.NotNull(valueProviderCatalog, nameof(valueProviderCatalog));

            _vpnStateInfo = vpnStateInfo;
            _vpnConnectCommand = vpnConnectCommand;
            _vpnDisconnectCommand = vpnDisconnectCommand;
            _vpnProtocols = vpnProtocols;

            // The connected value must be writable through TryGetValuable; if the catalog entry
            // cannot supply it, construction fails with ArgumentException instead of leaving the
            // flag unset.
            if (!valueProviderCatalog.Get<Bool>(ValueIds.Vpn.Connected).TryGetValuable(out var vpnConnected))
            {
                throw new ArgumentException("VPN 'connected' valuable is not valid");
            }

            _vpnConnected = vpnConnected;
            _vpnLocation = valueProviderCatalog.Get<string>(SettingKeys.VpnSettingKeys.VpnLocation);
            _wasConnectedManually = valueProviderCatalog.Get<Bool>(ValueIds.VpnWasConnectedManuallyValueId);
            _recentLocations = valueProviderCatalog.Get<List<string>>(SettingKeys.VpnSettingKeys.RecentLocationsKey);

            // The state source holds a reference to this service through this handler until
            // Dispose removes it.
            _vpnStateInfo.StateChanged += OnVpnStateChanged;
        }

        public async Task ConnectAsync(string location, Reason reason)
        {
            string protocol = await GetProtocolAsync().ConfigureAwait(continueOnCapturedContext: false);
            await _vpnConnectCommand
                .ConnectToAsync(protocol, location, reason)
                .ConfigureAwait(continueOnCapturedContext: false);

            // Reached only when the connect command completes without throwing, so a failed
            // connect leaves the connected flag, location and recent list unchanged.
            _vpnConnected.TrySetValue(Bool.True);
            RememberLocation(location);

            // A connect the user asked for is what the automatic connect repeats later.
            if (IsManual(reason))
            {
                _wasConnectedManually.TrySetValue(Bool.True);
            }
        }

        public async Task DisconnectAsync(Reason reason)
        {
            // The flags are cleared before the disconnect command runs, so they read false even if
            // that command throws.
            _vpnConnected.TrySetValue(Bool.False);

            if (IsManual(reason))
            {
                _wasConnectedManually.TrySetValue(Bool.False);
            }

            await _vpnDisconnectCommand
                .DisconnectAsync(reason)
                .ConfigureAwait(continueOnCapturedContext: false);
        }

        public void Dispose()
        {
            _vpnStateInfo.StateChanged -= OnVpnStateChanged;
        }

        /// <summary>
        /// The location connected to becomes the chosen one and heads the recent locations; the
        /// recommended location is not listed.
        /// </summary>
        private void RememberLocation(string location)
        {
            _vpnLocation.TrySetValue(location);

            if (location != SettingKeys.VpnSettings.LocationRecommended)
            {
                var recentLocations = new List<string> { location };
                // Worked example: recent [A, B, C, D, E] and connecting to C gives [C, A, B, D,
                // E]; connecting to a new F gives [F, A, B, C, D]. A null stored list counts as
                // empty, and the result never holds more than RecentLocationsCount entries.
                recentLocations.AddRange((_recentLocations.Value ?? new List<string>()).Where(x => x != location).Take(RecentLocationsCount - 1));
                _recentLocations.TrySetValue(recentLocations);
            }
        }

        private static bool IsManual(Reason reason)
        {
            // Only these four triggers count as manual; every other trigger leaves the manually
            // connected flag untouched on both connect and disconnect.
            return reason.Trigger is Reason.ReasonTrigger.User or Reason.ReasonTrigger.Ui or Reason.ReasonTrigger.UserRequestedFromUI or Reason.ReasonTrigger.Interactive;
        }

        private async Task<string> GetProtocolAsync()
        {
            var protocols = await _vpnProtocols.GetSupportedProtocolsAsync().ConfigureAwait(continueOnCapturedContext: false);

            // First() throws InvalidOperationException when no protocol is supported, and the
            // connect command is then never run.
            return protocols.First();
        }
        
        private void OnVpnStateChanged(object sender, ValueEventArgs<VpnState> e)
        {
            ConnectionStateChanged?.Invoke(this, new ValueEventArgs<ConnectionState>(e.Value.ToRpc()));
        }


        private readonly IVpnStateInfo _vpnStateInfo;
        private readonly IVpnConnectCommand _vpnConnectCommand;
        private readonly IVpnDisconnectCommand _vpnDisconnectCommand;
        private readonly IVpnProtocols _vpnProtocols;


        private readonly IValuable<Bool> _vpnConnected;
        private readonly IValueProvider<string> _vpnLocation;
        private readonly IValueProvider<Bool> _wasConnectedManually;
        private readonly IValueProvider<List<string>> _recentLocations;

        private const int RecentLocationsCount = 5;
    }
}
