/*
 * Answers feature-toggle conditions from the discovered suite features configuration. The
 * constructor wraps the configuration discoverer in a value holder and relays each of the holder's
 * value changes as ConditionsChanged, so consumers can re-evaluate their conditions. Resolve reads
 * the holder's current dictionary on every call. Both dispose paths detach the relay handler
 * before disposing the holder.
 */
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Data;
using Foundation.Sdk.Features;
using Foundation.Sdk.Features.Toggling;
using Foundation.ServiceDiscovery.Configuration;
using System;
using System.Threading.Tasks;

namespace Suite.Service.ServiceDiscovery.SuiteFeatures.Features;

/// <summary>
/// Resolves service discovery <see cref="SuiteFeatureCondition"/> conditions to a <see cref="IFeatureToggle"/>.
/// </summary>
internal sealed class SuiteFeatureConditionResolver : IFeatureConditionResolver, INotifyFeatureConditionsChanged, IAsyncDisposable, IDisposable
{
    #region Fields

    private readonly SynchronousValueHolder<SuiteFeaturesConfig> _featuresConfigHolder;

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="SuiteFeatureConditionResolver"/> class.
    /// </summary>
    public SuiteFeatureConditionResolver(IServiceConfigurationDiscoverer<SuiteFeaturesConfig> configurationDiscoverer)
    {
        Check.NotNull(configurationDiscoverer, nameof(configurationDiscoverer));

        _featuresConfigHolder = configurationDiscoverer.ToValueHolder();
        _featuresConfigHolder.ValueChanged += OnServiceFeaturesConfigHolderValueChanged;
    }

    #endregion

    #region Events

    /// <inheritdoc />
    public event EventHandler? ConditionsChanged;

    #endregion

    #region Methods

    private void OnServiceFeaturesConfigHolderValueChanged(object? sender, ValueEventArgs<SuiteFeaturesConfig> e)
    {
        // The new configuration is not passed along; listeners call Resolve again, which reads the
        // holder's latest value.
        ConditionsChanged?.Invoke(this, EventArgs.Empty);
    }

    #endregion

    #region IAsyncDisposable

    public async ValueTask DisposeAsync()
    {
        _featuresConfigHolder.ValueChanged -= OnServiceFeaturesConfigHolderValueChanged;
        await _featuresConfigHolder.DisposeAsync().ConfigureAwait(false);
    }

    #endregion

    #region IDisposable

    public void Dispose()
    {
        _featuresConfigHolder.ValueChanged -= OnServiceFeaturesConfigHolderValueChanged;
        _featuresConfigHolder.Dispose();
    }

    #endregion

    #region IFeatureConditionResolver

    /// <summary>
    /// Only SuiteFeatureCondition instances are handled. Resolve requires that type, so it should
    /// only be given conditions accepted here.
    /// </summary>
    public bool CanProcess(IFeatureCondition condition) => condition is SuiteFeatureCondition;

    public bool Resolve(IFeatureCondition condition)
    {
        Check.NotNull(condition, nameof(condition));

        SuiteFeatureCondition serviceFeatureCondition = Check.OfType<IFeatureCondition, SuiteFeatureCondition>(condition);

        // True only when the feature id exists and its Enabled flag equals the expected state.
        // With config {"x": enabled=true}, the condition ("x", true) gives true and ("x", false)
        // gives false. Any condition on a missing id gives false whatever its IsEnabled says.
        // GroupId is not consulted, and the dictionary's key comparer governs id matching.
        return _featuresConfigHolder.Value.TryGetValue(serviceFeatureCondition.FeatureId, out SuiteFeatureData? value)
            && value.Enabled == serviceFeatureCondition.IsEnabled;
    }

    #endregion
}
