/*
 * Picks, for each feature condition, the resolver that should evaluate it, and caches the choice
 * by the condition's runtime type. On a cache miss, the injected resolvers are asked in order, and
 * the first whose CanProcess accepts the condition is taken. When none accepts it, a built-in
 * fallback accepts everything and resolves every condition to false.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;
using Foundation.Sdk.Features.Toggling;

namespace Foundation.Sdk.Features {
    [ForceAssemblyReference(typeof(System.Diagnostics.Debug))]
    internal sealed class FeatureConditionResolverCatalog : IFeatureConditionResolverCatalog {
        private readonly DefaultFeatureConditionResolver _defaultFeatureConditionResolver;
        private readonly IEnumerable<IFeatureConditionResolver> _featureConditionResolvers;
        private readonly ConcurrentDictionary<Type, IFeatureConditionResolver> _resolvedConditions;

        public FeatureConditionResolverCatalog(IEnumerable<IFeatureConditionResolver> resolvers) {
            Check.NotNull(resolvers, nameof(resolvers));

            _featureConditionResolvers = resolvers;
            _defaultFeatureConditionResolver = new DefaultFeatureConditionResolver();
            _resolvedConditions = new ConcurrentDictionary<Type, IFeatureConditionResolver>();
        }

        public IFeatureConditionResolver FindResolverFor(IFeatureCondition condition) {
            Check.NotNull(condition, nameof(condition));

            // The cache key is the concrete type, so the resolver chosen for the first instance of
            // a type is reused for every later instance of that type. If several threads miss at
            // once, the factory may run more than once, but only one result is kept.
            return _resolvedConditions.GetOrAdd(condition.GetType(), type => GetResolverFor(condition));
        }

        private IFeatureConditionResolver GetResolverFor(IFeatureCondition condition) {
            return _featureConditionResolvers.FirstOrDefault(resolver => resolver.CanProcess(condition))
                   ?? _defaultFeatureConditionResolver;
        }

        private sealed class DefaultFeatureConditionResolver : IFeatureConditionResolver {
            public bool CanProcess(IFeatureCondition condition) {
                return true;
            }

            public bool Resolve(IFeatureCondition condition) {
                return false;
            }
        }
    }
}
