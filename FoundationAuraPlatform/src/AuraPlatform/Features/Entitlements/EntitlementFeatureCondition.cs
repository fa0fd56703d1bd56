/*
 * Immutable feature condition naming a single entitlement key; EntitlementFeatureConditionResolver
 * decides whether that key is present.
 */
using Foundation;
using Foundation.Annotations;
using Foundation.Sdk.Features;

namespace Foundation.AuraPlatform.Features.Entitlements
{
    public sealed class EntitlementFeatureCondition : IFeatureCondition
    {
        private readonly string _entitlementKey;

        public EntitlementFeatureCondition(string entitlementKey)
        {
            // A null key is rejected here, so the resolver's Contains check never receives null.
            Check.NotNull(entitlementKey, nameof(entitlementKey));

            _entitlementKey = entitlementKey;
        }

        public string EntitlementKey { get { return _entitlementKey; } }
    }
}
