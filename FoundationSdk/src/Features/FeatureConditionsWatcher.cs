/*
 * Turns change notifications from condition resolvers into a single event that lists the affected
 * feature keys. Initialize subscribes to every injected resolver that also implements
 * INotifyFeatureConditionsChanged and records it in a map guarded by a lock. Dispose unsubscribes
 * all of them and clears that map. When a resolver reports a change, the handler asks
 * FeatureDependencies which features depend on it and raises FeatureConditionsChanged with that
 * collection.
 */
using System;
using System.Collections.Generic;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Composition;
using Foundation.Sdk.Features.Toggling;

namespace Foundation.Sdk.Features {
    internal sealed class FeatureConditionsWatcher : IInitializable, IDisposable {
        private readonly IEnumerable<IFeatureConditionResolver> _conditionResolvers;
        private readonly FeatureDependencies _featureDependencies;
        private readonly Dictionary<INotifyFeatureConditionsChanged, IFeatureConditionResolver> _monitoredResolvers;
        private readonly object _syncLock;

        public FeatureConditionsWatcher(IEnumerable<IFeatureConditionResolver> resolvers, FeatureDependencies featureDependencies) {
            Check.NotNull(resolvers, nameof(resolvers));
            Check.NotNull(featureDependencies, nameof(featureDependencies));

            _conditionResolvers = resolvers;
            _featureDependencies = featureDependencies;
            _monitoredResolvers = new Dictionary<INotifyFeatureConditionsChanged, IFeatureConditionResolver>();
            _syncLock = new object();
        }

        public event EventHandler<ValueEventArgs<IReadOnlyCollection<FeatureKey>>> FeatureConditionsChanged;

        public void Dispose() {
            lock (_syncLock) {
                foreach (var monitoredResolver in _monitoredResolvers.Keys) {
                    monitoredResolver.ConditionsChanged -= OnConditionsChanged;
                }

                _monitoredResolvers.Clear();
            }
        }

        public void Initialize() {
            foreach (var resolver in _conditionResolvers) {
                if (!(resolver is INotifyFeatureConditionsChanged notifyFeatureConditionsChangedResolver)) {
                    continue;
                }

                lock (_syncLock) {
                    // Dictionary.Add throws on a duplicate key, so each resolver instance may be
                    // registered only once, and a second call to Initialize throws here.
                    _monitoredResolvers.Add(notifyFeatureConditionsChangedResolver, resolver);
                }

                notifyFeatureConditionsChangedResolver.ConditionsChanged += OnConditionsChanged;
            }
        }

        private void OnConditionsChanged(object sender, EventArgs e) {
            IReadOnlyCollection<FeatureKey> features = null;

            lock (_syncLock) {
                // A sender that is not in the map, such as one already removed by Dispose, is
                // ignored and raises no event.
                if (sender is INotifyFeatureConditionsChanged resolver && _monitoredResolvers.TryGetValue(resolver, out var conditionResolver)) {
                    features = _featureDependencies.GetFeaturesDependentOn(conditionResolver);
                }
            }

            if (features != null) {
                // The event is raised outside the lock, so handlers never run while the lock is
                // held; an empty collection still raises it.
                FeatureConditionsChanged?.Invoke(this, ValueEventArgs.Create(features));
            }
        }
    }
}
