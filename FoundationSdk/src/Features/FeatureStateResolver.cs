/*
 * Decides whether a feature is enabled by finding its toggle in a table keyed by FeatureKey and
 * passing the toggle's condition to a resolver taken from the condition resolver catalog. The
 * table stays empty until Initialize merges the toggles of every catalog in enumeration order.
 * Until then, or for a key no catalog defines, IsFeatureEnabled and IsFeatureExist both return
 * false.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Foundation.Sdk.Features.Toggling;
using Foundation.Annotations;
using JetBrains.Annotations;
using NLog;
using Foundation.Composition;

namespace Foundation.Sdk.Features;

/// <summary>
/// Represents the feature state resolver.
/// </summary>
#pragma warning disable CA1812
internal sealed class FeatureStateResolver : IInitializable, IFeatureStateResolver, IFeatureExistence
{
    /// <summary>
    /// The logger for this class.
    /// </summary>
    private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

    private readonly IFeatureConditionResolverCatalog _conditionResolverCatalog;

    /// <summary>
    /// The catalogs are enumerated only in Initialize, not in the constructor.
    /// </summary>
    private readonly IEnumerable<IFeatureToggleCatalog> _featurePolicies;

    /// <summary>
    /// Filled by Initialize with one toggle per key: the last one seen.
    /// </summary>
    private readonly Dictionary<FeatureKey, IFeatureToggle> _featurePolicyDict;

    /// <summary>
    /// Initializes a new instance of the <see cref="FeatureStateResolver"/> class with required dependencies.
    /// </summary>
    /// <param name="conditionResolverCatalog">The feature conditions resolver.</param>
    /// <param name="featurePolicies">The feature policies catalog.</param>
    public FeatureStateResolver(
        IFeatureConditionResolverCatalog conditionResolverCatalog,
        IEnumerable<IFeatureToggleCatalog> featurePolicies)
    {
        conditionResolverCatalog.NotNull(nameof(conditionResolverCatalog));
        featurePolicies.NotNull(nameof(featurePolicies));

        _conditionResolverCatalog = conditionResolverCatalog;
        _featurePolicies = featurePolicies;
        _featurePolicyDict = new Dictionary<FeatureKey, IFeatureToggle>();
    }

    /// <inheritdoc />
    public bool IsFeatureEnabled(FeatureKey featureKey)
    {
        // An unknown key, including any lookup made before Initialize, logs a warning and reads as
        // disabled instead of throwing.
        if (!_featurePolicyDict.TryGetValue(featureKey, out var featurePolicy))
        {
            Logger.Warn("No feature policy found for feature {@featureKey}.", featureKey);
            return false;
        }

        // The resolver is picked and run on every call, so the state is recomputed each time
        // rather than stored.
        var featureConditionResolver = _conditionResolverCatalog.FindResolverFor(featurePolicy.Condition);
        return featureConditionResolver.Resolve(featurePolicy.Condition);
    }

    /// <inheritdoc />
    public bool IsFeatureExist(FeatureKey featureKey)
    {
        return _featurePolicyDict.ContainsKey(featureKey);
    }

    /// <inheritdoc />
    void IInitializable.Initialize()
    {
        foreach (var featurePolicies in _featurePolicies)
        {
            foreach (var featurePolicy in featurePolicies.GetFeatureToggles())
            {
                // The last toggle wins for a repeated key. For example, if catalogs A and then B
                // both define key X, B's toggle is kept, and an info entry shows A's condition
                // replaced by B's.
                if (_featurePolicyDict.TryGetValue(featurePolicy.FeatureKey, out var replacedPolicy))
                {
                    Logger.Info(CultureInfo.InvariantCulture, "{featureKey} policy from '{p1}' is replaced with '{p2}'",
                        featurePolicy.FeatureKey, replacedPolicy.Condition.ToString(), featurePolicy.Condition.ToString());
                }

                _featurePolicyDict[featurePolicy.FeatureKey] = featurePolicy;
            }
        }
    }
}
