using System;
using Foundation.Annotations;
using JetBrains.Annotations;
using NLog;
using Foundation.Common;
using Action = System.Action;

namespace Foundation.Sdk.Features;

/// <summary>
/// Represents the application feature manager implementation.
/// </summary>
#pragma warning disable CA1812
internal sealed class FeatureManager : IFeatureManager, IDisposable
{
    /// <summary>
    /// The logger for this class.
    /// </summary>
    private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// The local copy of feature state resolver.
    /// </summary>
    private readonly IFeatureStateResolver _featureStateResolver;

    /// <summary>
    /// The mutable features state tracker.
    /// </summary>
    private readonly MutableFeaturesStateTracker _mutableFeaturesStateTracker;

    /// <summary>
    /// Initializes a new instance of the <see cref="FeatureManager"/> class.
    /// </summary>
    /// <param name="featureStateResolver">The feature state resolver.</param>
    /// <param name="mutableFeaturesStateTracker">The mutable features state tracker.</param>
    public FeatureManager(
        IFeatureStateResolver featureStateResolver,
        MutableFeaturesStateTracker mutableFeaturesStateTracker)
    {
        featureStateResolver.NotNull(nameof(featureStateResolver));
        mutableFeaturesStateTracker.NotNull(nameof(mutableFeaturesStateTracker));

        // The handler is subscribed here and removed in Dispose; both instances are registered as
        // singletons, so the subscription lasts until the manager is disposed.
        _featureStateResolver = featureStateResolver;
        _mutableFeaturesStateTracker = mutableFeaturesStateTracker;
        _mutableFeaturesStateTracker.FeatureChanged += OnMutableFeaturesStateTrackerFeatureChanged;
    }

    /// <inheritdoc />
    public event EventHandler<FeatureChangedEventArgs>? FeatureChanged;

    /// <inheritdoc />
    public void Dispose()
    {
        _mutableFeaturesStateTracker.FeatureChanged -= OnMutableFeaturesStateTrackerFeatureChanged;
    }

    /// <inheritdoc />
    public bool IsFeatureEnabled(FeatureKey featureKey)
        => _featureStateResolver.IsFeatureEnabled(featureKey);

    /// <summary>
    /// Changes from the tracker are logged and forwarded with the manager as sender; SafeInvoke
    /// handles the case where nobody is subscribed.
    /// </summary>
    private void OnMutableFeaturesStateTrackerFeatureChanged(object? sender, FeatureChangedEventArgs e)
    {
        Logger.Info("Feature {0} is now: {1}", e.FeatureKey, e.IsFeatureEnabled);
        FeatureChanged.SafeInvoke(this, e);
    }
}
