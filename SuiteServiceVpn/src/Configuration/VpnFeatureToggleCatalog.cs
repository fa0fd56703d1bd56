using System.Collections.Generic;    
using Foundation.Sdk.Features;
using Foundation.Sdk.Features.Fluent;
using Foundation.Sdk.Features.Toggling;
using Foundation.Vpn;


namespace Suite.Service.Vpn.Configuration
{
    /// <summary>
    /// A catalog container all Feature Toggling overrides
    /// </summary>
    internal sealed class VpnFeatureToggleCatalog : IFeatureToggleCatalog
    {
        /// <inheritdoc />
        public IEnumerable<IFeatureToggle> GetFeatureToggles()
        {
            // Each toggle uses a Never condition, so while this catalog applies, these three
            // features never get enabled by it.
            yield return FeatureToggle.Enable(VpnFeatures.Vpn)
                .When(ConditionFactory.Never());

            yield return FeatureToggle.Enable(VpnFeatures.SelectLocations)
                .When(ConditionFactory.Never());

            // Fully qualified because this VpnFeatures class is separate from the one in
            // Foundation.Vpn used above.
            yield return FeatureToggle.Enable(Suite.Service.Vpn.Features.VpnFeatures.VpnConnectFailedReport)
                .When(ConditionFactory.Never());

            // The partner sign-in and its node discovery, which give the protocols a location's
            // servers, as the locations themselves come from the partner backend.
            yield return FeatureToggle.Enable((FeatureKey)"UnifiedAuthentication")
                .When(ConditionFactory.Always());

            yield return FeatureToggle.Enable((FeatureKey)"UnifiedAuthentication.PartnerProvideRequest")
                .When(ConditionFactory.Always());
        }
    }
}
