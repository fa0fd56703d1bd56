using System.Collections.Generic;
using Foundation.Sdk.Features.Toggling;
using Foundation.Sdk.Features.Toggling.Conditions;

namespace Foundation.Sdk.Features {
    internal sealed partial class FeatureDependencies {
        /// <summary>
        /// The feature itself, then every feature whose condition inherits it, directly or
        /// through other inheriting features. The toggle validators rule out inheritance cycles.
        /// </summary>
        private IEnumerable<FeatureKey> LookupDependantFeatures(FeatureKey featureKey) {
            // The feature itself comes first, so the sequence is never empty.
            yield return featureKey;

            foreach (var catalog in _featurePolicies) {
                foreach (var featureToggle in catalog.GetFeatureToggles()) {
                    if (Inherits(featureToggle.Condition, featureKey)) {
                        // Recursion reaches features that inherit through other features. A
                        // feature reachable by two paths is yielded once per path, because nothing
                        // here removes repeats.
                        foreach (var dependant in LookupDependantFeatures(featureToggle.FeatureKey)) {
                            yield return dependant;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Looks through unary and multary operands at any depth. Any other condition type counts
        /// as not inheriting.
        /// </summary>
        private static bool Inherits(IFeatureCondition condition, FeatureKey featureKey) {
            switch (condition) {
                case InheritedFeatureCondition inherited:
                    return inherited.FeatureKey.Equals(featureKey);
                case UnaryFeatureCondition unary:
                    return Inherits(unary.Operand, featureKey);
                case MultaryFeatureCondition multary:
                    foreach (var operand in multary.Operands) {
                        if (Inherits(operand, featureKey)) {
                            return true;
                        }
                    }

                    return false;
                default:
                    return false;
            }
        }
    }
}
