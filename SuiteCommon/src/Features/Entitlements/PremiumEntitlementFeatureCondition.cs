using Foundation.Annotations;
using Foundation.Sdk.Features;

namespace Suite.Common.Features.Entitlements
{
    /// <summary>
    /// Determines whether premium entitlement is present.
    /// </summary>
    public sealed class PremiumEntitlementFeatureCondition : IFeatureCondition
    {
        /// <summary>
        /// Only stored here; the resolver returns the premium flag from the auth state and never
        /// reads this key.
        /// </summary>
        private readonly string m_entitlementKey;

        /// <summary>
        /// Initializes a new instance of the <see cref="PremiumEntitlementFeatureCondition"/> class.
        /// </summary>
        /// <param name="entitlementKey">The entitlement key to check for, which consists of an endpoint name followed by a type name, separated by a separator character.</param>
        public PremiumEntitlementFeatureCondition(string entitlementKey)
        {
            // Rejects null, but an empty key is accepted as it is.
            Check.NotNull<string>(entitlementKey, "entitlementKey");
            m_entitlementKey = entitlementKey;
        }

        /// <summary>
        /// The entitlement key
        /// </summary>
        public string EntitlementKey => m_entitlementKey;
    }
}
