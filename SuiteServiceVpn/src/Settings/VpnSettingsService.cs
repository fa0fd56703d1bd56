/*
 * Exposes the secure-wireless-connections setting as a bool and keeps the VPN auto-connect
 * provider in step with it. The constructor looks up the setting's value holder in the
 * value-provider catalog and fails if it is missing. Initialize enables auto-connect, copies the
 * current value into TurnOnForUnsafeHotspots, then subscribes so that later changes are mirrored.
 * Dispose unsubscribes.
 */
using System;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Data;
using Foundation.Composition;
using Foundation.Vpn.Auto.Connect;


namespace Suite.Service.Vpn.Settings
{
    internal sealed class VpnSettingsService : IVpnSettingsService, IInitializable, IDisposable
    {
        private const string SecureWirelessConnectionsKey = SuiteValueProvider.SecureWirelessConnections;

        private readonly IAutoConnectPropertiesProvider _autoConnectPropertiesProvider;
        private readonly IValuable<Bool> _secureWirelessConnectionsValuable;

        public VpnSettingsService(IAutoConnectPropertiesProvider autoConnectProperties,
            IValueProviderCatalog valueProviderCatalog)
        {
            Check.NotNull(autoConnectProperties, "autoConnectProperties");
            Check.NotNull(valueProviderCatalog, "valueProviderCatalog");

            _autoConnectPropertiesProvider = autoConnectProperties;

            // If the catalog has no valuable under this key, construction throws instead of
            // leaving the holder null.
            if (!valueProviderCatalog.Get<Bool>(SecureWirelessConnectionsKey).TryGetValuable(out var secureWirelessConnectionsValuable))
            {
                throw new ArgumentException("No bool key registered");
            }

            _secureWirelessConnectionsValuable = secureWirelessConnectionsValuable;
        }

        public bool SecureWirelessConnections
        {
            get => _secureWirelessConnectionsValuable.Value;
            set => _secureWirelessConnectionsValuable.Value = value;
        }


        public void Initialize()
        {
            // Auto-connect is switched on unconditionally; the setting only decides whether it
            // applies to unsafe hotspots.
            _autoConnectPropertiesProvider.IsEnabled = true;
            // Copied before subscribing so the provider starts from the current value rather than
            // waiting for the first change.
            _autoConnectPropertiesProvider.TurnOnForUnsafeHotspots = _secureWirelessConnectionsValuable.Value;

            _secureWirelessConnectionsValuable.ValueChanged += OnSecureWirelessConnectionsValueChanged;
        }

        public void Dispose()
        {
            _secureWirelessConnectionsValuable.ValueChanged -= OnSecureWirelessConnectionsValueChanged;
        }


        private void OnSecureWirelessConnectionsValueChanged(object sender, ValueEventArgs<Bool> e)
        {
            _autoConnectPropertiesProvider.TurnOnForUnsafeHotspots = e.Value;
        }
    }
}
