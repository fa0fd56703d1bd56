using Foundation.Common.SecurityCenter;

namespace Calvotor.Wsc;

/// <summary>
/// The product registers with the Security Center wherever the system has one.
/// </summary>
internal sealed class WscIntegrationOptions : IWscIntegrationOptions
{
    public bool IsWscIntegrationEnabled => WscServiceHelper.IsWscSupported;
}
