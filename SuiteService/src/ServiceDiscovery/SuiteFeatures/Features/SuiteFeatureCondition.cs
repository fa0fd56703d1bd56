using Foundation.Sdk.Features;

namespace Suite.Service.ServiceDiscovery.SuiteFeatures.Features;

/// <summary>
/// Represents a service feature condition for use during feature resolution.
/// </summary>
public sealed class SuiteFeatureCondition : IFeatureCondition
{
    #region Constructors

    /// <summary>
    /// Resolves true only when the discovered Enabled value equals isEnabled, letting a condition
    /// require a feature to be off.
    /// </summary>
    public SuiteFeatureCondition(string featureId, bool isEnabled)
    {
        FeatureId = featureId;
        IsEnabled = isEnabled;
    }

    #endregion

    #region IFeatureCondition

    public string FeatureId { get; }

    public bool IsEnabled { get; }

    #endregion
}
