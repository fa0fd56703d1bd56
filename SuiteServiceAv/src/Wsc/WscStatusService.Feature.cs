namespace Suite.Service.Av.Wsc;

using Foundation.Sdk.Features;

internal partial class WscStatusService
{
    /// <summary>
    /// Any feature change, not only the AV one, re-runs the whole evaluation.
    /// </summary>
    private void FeatureManager_FeatureChanged(object? sender, FeatureChangedEventArgs e) => this.UpdateStatus();
}
