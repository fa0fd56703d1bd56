/*
 * Builds a FeatureAvailability that requires one entitlement key, which
 * EntitlementFeatureConditionResolver later checks against the current auth token.
 */
using Foundation;
using Foundation.Sdk.Features;
using Foundation.Sdk.Features.Fluent;

namespace Foundation.AuraPlatform.Features.Entitlements
{
    public static class EntitlementConditionFactory
    {
        public static FeatureAvailability EntitlementIsPresent(string entitlementKey)
        {
            return new FeatureAvailability(new EntitlementFeatureCondition(entitlementKey));
        }
    }
}
