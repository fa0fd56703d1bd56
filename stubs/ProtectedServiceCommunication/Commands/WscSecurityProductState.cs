// Stands in for the SDK's Security Center product state (Calvotor.Sdk.ProtectedService.Communication).
namespace Calvotor.Sdk.ProtectedService.Communication.Commands
{
    /// <summary>
    /// The state the protected service reports to Windows Security Center for the product.
    /// </summary>
    public enum WscSecurityProductState
    {
        On,
        Off,
        Snoozed,
        Expired
    }
}
