/*
 * Presents the secure wireless connections setting as an on/off entry in the advanced settings,
 * with a fixed tracking key and texts from resources. The toggle keeps no state of its own:
 * IsToggled reads and writes the injected settings object, and a subscription ties later changes
 * of that setting back to IsToggled.
 */
using System;
using System.Collections.Generic;
using Foundation.Annotations;
using Foundation.Sdk.Presentation;
using Foundation.Sdk.Presentation.Composition;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Tracking;
using Suite.Client.Presentation.ViewModels;
using Suite.Client.Vpn.Settings;

namespace Suite.Client.Vpn.Presentation.ViewModels
{
    [Order(1)]
    [NonComposable]
    internal sealed class SecureWirelessNetworksSettingsToggleViewModel : ViewModel, ISettingsToggleViewModel
    {
        private readonly INetworkSecuritySettings networkSecuritySettings;

        public SecureWirelessNetworksSettingsToggleViewModel([NotNull] INetworkSecuritySettings settings)
        {
            // A null settings object is rejected here, so every later read and write can use the
            // field without a check.
            Check.NotNull(settings, nameof(settings));
            networkSecuritySettings = settings;
        }

        public TrackingKey ActionKey => TrackingKeyConstant.AdvancedSecureWirelessNetworks;

        public string Feature => SuiteClientVpnPresentationResources.MenuAdvanced;

        public string Caption => SuiteClientVpnPresentationResources.SecureWirelessNetworksToggleCaption;

        public string Description => SuiteClientVpnPresentationResources.SecureWirelessNetworksToggleDescriptor;

        public bool IsToggled
        {
            get { return networkSecuritySettings.SecureWirelessConnections; }
            set
            {
                // The property-set notice is raised before the new value is written to the
                // settings.
                RaisePropertySet(value);
                networkSecuritySettings.SecureWirelessConnections = value;
            }
        }

        /// <summary>
        /// This toggle has no nested content to show, so null is returned.
        /// </summary>
        public IViewModel Content => null;

        protected override IEnumerable<IDisposable> ProvideSubscriptions()
        {
            // Links SecureWirelessConnections to IsToggled, so a change made elsewhere reaches
            // IsToggled's listeners; the link is handed out as a disposable.
            yield return this.Bind(() => networkSecuritySettings.SecureWirelessConnections, () => IsToggled);
        }
    }
}
