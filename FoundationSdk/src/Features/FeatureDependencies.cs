/*
 * Works out which feature keys depend on a given condition resolver and caches the answer per
 * resolver instance. It walks every toggle of every catalog and keeps the toggles whose condition
 * tree contains any leaf the resolver can process. Each kept toggle's key is then expanded through
 * LookupDependantFeatures, and the results are flattened into one list.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;
using Foundation.Common.Extensions;
using Foundation.Sdk.Features.Toggling;
using Foundation.Sdk.Features.Toggling.Conditions;

namespace Foundation.Sdk.Features {
    internal sealed partial class FeatureDependencies {
        private readonly IEnumerable<IFeatureToggleCatalog> _featurePolicies;
        private readonly ConcurrentDictionary<IFeatureConditionResolver, IReadOnlyCollection<FeatureKey>> _resolvedFeatures;

        public FeatureDependencies(IEnumerable<IFeatureToggleCatalog> featurePolicies) {
            Check.NotNull(featurePolicies, nameof(featurePolicies));

            _featurePolicies = featurePolicies;
            _resolvedFeatures = new ConcurrentDictionary<IFeatureConditionResolver, IReadOnlyCollection<FeatureKey>>();
        }

        public IReadOnlyCollection<FeatureKey> GetFeaturesDependentOn(IFeatureConditionResolver resolver) {
            Check.NotNull(resolver, nameof(resolver));

            return _resolvedFeatures.GetOrAdd(resolver, ResolveFeaturesDependentOn);
        }

        /// <summary>
        /// Recurses through composite conditions: a unary condition defers to its operand, and a
        /// multary one matches if any operand matches. For example, with operands Not(A) and B and
        /// a resolver that processes only B, Not(A) unwraps to A (false) and B gives true, so the
        /// condition matches.
        /// </summary>
        private static bool CanResolve(IFeatureConditionResolver resolver, IFeatureCondition condition) {
            if (condition is UnaryFeatureCondition unaryCondition) {
                return CanResolve(resolver, unaryCondition.Operand);
            }

            if (condition is MultaryFeatureCondition multaryCondition) {
                return multaryCondition.Operands.Any(operand => CanResolve(resolver, operand));
            }

            return resolver.CanProcess(condition);
        }

        private IReadOnlyCollection<FeatureKey> ResolveFeaturesDependentOn(IFeatureConditionResolver resolver) {
            return (from catalog in _featurePolicies
                    from featureToggle in catalog.GetFeatureToggles()

                    where CanResolve(resolver, featureToggle.Condition)

                    from featureKey in LookupDependantFeatures(featureToggle.FeatureKey)

                    select featureKey
            )
            .ToReadOnlyList();
        }
    }
}
