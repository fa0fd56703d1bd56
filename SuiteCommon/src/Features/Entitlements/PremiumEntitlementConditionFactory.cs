using Foundation.Sdk.Features.Fluent;

namespace Suite.Common.Features.Entitlements
{
    /// <summary>
    /// Provides factory methods for premium entitlements
    /// </summary>
    public static class PremiumEntitlementConditionFactory
    {
        /// <summary>
        /// Checks whether premium entitlement is present
        /// </summary>
        /// <param name="entitlementKey">The entitlement key to check for, which consists of an endpoint name followed by a type name, separated by a separator character.</param>
        public static FeatureAvailability PremiumEntitlementIsPresent(string entitlementKey)
        {
            // Each call builds a new condition, so nothing is shared between availabilities.
            return new FeatureAvailability(new PremiumEntitlementFeatureCondition(entitlementKey));
        }
    }
}
