using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Foundation.Annotations;
using JetBrains.Annotations;
using Foundation.Common;

namespace Foundation.Sdk.Features;

/// <summary>
/// Represents the tracker for mutable features state.
/// </summary>
internal sealed class MutableFeaturesStateTracker : IDisposable
{
    /// <summary>
    /// The local copy of feature state resolver.
    /// </summary>
    private readonly IFeatureStateResolver _featureStateResolver;

    /// <summary>
    /// The feature conditions watcher.
    /// </summary>
    private readonly FeatureConditionsWatcher _conditionsWatcher;

    /// <summary>
    /// The features state.
    /// </summary>
    private readonly ConcurrentDictionary<FeatureKey, bool> _featuresState;

    /// <summary>
    /// Initializes a new instance of the <see cref="MutableFeaturesStateTracker"/> class using a required parameters.
    /// </summary>
    /// <param name="featureStateResolver">The feature state resolver.</param>
    /// <param name="conditionsWatcher">The feature conditions watcher.</param>
    public MutableFeaturesStateTracker(
        IFeatureStateResolver featureStateResolver,
        FeatureConditionsWatcher conditionsWatcher)
    {
        featureStateResolver.NotNull(nameof(featureStateResolver));
        conditionsWatcher.NotNull(nameof(conditionsWatcher));

        _featureStateResolver = featureStateResolver;
        _conditionsWatcher = conditionsWatcher;
        // This dictionary holds the last state reported for each key. A key that has never been
        // reported counts as unknown (null), not as disabled.
        _featuresState = new ConcurrentDictionary<FeatureKey, bool>();
        _conditionsWatcher.FeatureConditionsChanged += OnFeatureConditionsWatcherFeatureConditionsChanged;
    }

    /// <summary>
    /// Event is raised on every change of features state.
    /// </summary>
    public event EventHandler<FeatureChangedEventArgs>? FeatureChanged;

    /// <inheritdoc />
    public void Dispose()
    {
        _conditionsWatcher.FeatureConditionsChanged -= OnFeatureConditionsWatcherFeatureConditionsChanged;
    }

    /// <summary>
    /// Only the keys named by the watcher are re-evaluated. Features that are never named in such
    /// an event never raise FeatureChanged.
    /// </summary>
    private void OnFeatureConditionsWatcherFeatureConditionsChanged(object? _, ValueEventArgs<IReadOnlyCollection<FeatureKey>> e)
    {
        foreach (var featureKey in e.Value)
        {
            // A nullable old state makes the first evaluation of a key always differ from it. For
            // example, the first report of false still raises an event, because null != false.
            var oldFeatureState = _featuresState.TryGetValue(featureKey, out var oldState)
                ? oldState
                : (bool?)null;
            var newFeatureState = _featureStateResolver.IsFeatureEnabled(featureKey);

            // Reporting an unchanged state raises no event, so repeated notifications for the same
            // key are harmless.
            if (oldFeatureState == newFeatureState)
            {
                continue;
            }

            _featuresState[featureKey] = newFeatureState;
            // The stored state is updated before the event is raised, so a handler that reads the
            // tracker sees the new value.
            FeatureChanged?.Invoke(this, new FeatureChangedEventArgs(featureKey, newFeatureState));
        }
    }
}
