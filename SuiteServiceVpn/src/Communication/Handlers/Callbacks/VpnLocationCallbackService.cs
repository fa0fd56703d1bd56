/*
 * Sends the selected VPN location, read through a value provider for the VpnLocation setting, to
 * RPC clients. Send fires when that setting changes, provided the provider supports observation.
 * It also fires on any feature change, because the SelectLocations feature controls what is
 * reported. Disposable resources go into a DisposableBag so that Dispose releases them together.
 */
using Suite.Common.Vpn;
using Suite.Common.Vpn.Communication.Callbacks;
using Suite.Service.Communication.Handlers;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Data;
using Foundation.Composition;
using Foundation.Rpc.Server;
using Foundation.Sdk.Features;

namespace Suite.Service.Vpn.Communication.Handlers.Callbacks
{
    [ExportAs(typeof(ICallbackService))]
    internal sealed class VpnLocationCallbackService : ICallbackService
    {
        private readonly IFeatureManager m_FeatureManager;
        /// <summary>
        /// Collects the callback registration and, when observation is supported, the
        /// setting-change subscription, so one Dispose call releases both.
        /// </summary>
        private readonly DisposableBag m_DisposableBag = new DisposableBag(1);
        private readonly ICallbackRegistration m_CallbackRegistration;
        private readonly IValueProvider<string> m_VpnLocation;

        public VpnLocationCallbackService(
            IValueProviderCatalog valueProviderCatalog,
            ICallbackRegistrar callbackRegistrar,
            IFeatureManager featureManager)
        {
            Check.NotNull(valueProviderCatalog, nameof(valueProviderCatalog));
            Check.NotNull(callbackRegistrar, nameof(callbackRegistrar));
            Check.NotNull(featureManager, nameof(featureManager));
            m_FeatureManager = featureManager;
            m_VpnLocation = valueProviderCatalog.Get<string>(SettingKeys.VpnSettingKeys.VpnLocation);
            m_CallbackRegistration = callbackRegistrar.Register(CreateVpnLocationCallback);
            m_DisposableBag.Add(m_CallbackRegistration);
            // Observation is optional. When TryObserveValueChanged returns false, no handler is
            // attached, and only feature changes trigger Send.
            if (m_VpnLocation.TryObserveValueChanged(VpnLocationChanged, out var disposableEventHandler)) {
                m_DisposableBag.Add(disposableEventHandler);
            }
        }

        public void Initialize()
        {
            m_FeatureManager.FeatureChanged += FeatureManagerOnFeatureChanged;
        }

        public void Dispose()
        {
            m_FeatureManager.FeatureChanged -= FeatureManagerOnFeatureChanged;
            m_DisposableBag.Dispose();
        }

        private void VpnLocationChanged(object sender, ValueEventArgs<string> e)
        {
            m_CallbackRegistration.Send();
        }

        /// <summary>
        /// Any feature change triggers Send, not just a change to SelectLocations, because the
        /// feature check in GetVpnLocation can alter the reported value.
        /// </summary>
        private void FeatureManagerOnFeatureChanged(object e, FeatureChangedEventArgs o)
        {
            m_CallbackRegistration.Send();
        }

        /// <summary>
        /// Returns an empty string when SelectLocations is disabled or when the stored value equals
        /// LocationRecommended. For example, with the feature on and a stored location other than
        /// the recommended value, the stored string is returned unchanged.
        /// </summary>
        private string GetVpnLocation()
        {
            if (!m_FeatureManager.IsFeatureEnabled(Foundation.Vpn.VpnFeatures.SelectLocations)) {
                return "";
            }
            if (m_VpnLocation.Value == SettingKeys.VpnSettings.LocationRecommended) {
                return "";
            }
            return m_VpnLocation.Value;
        }

        private VpnLocationCallback CreateVpnLocationCallback()
        {
            return new VpnLocationCallback()
            {
                Location = GetVpnLocation()
            };
        }
    }
}
