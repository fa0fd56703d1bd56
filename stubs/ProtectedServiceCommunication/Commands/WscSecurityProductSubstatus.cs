// Stands in for the SDK's Security Center substatus (Calvotor.Sdk.ProtectedService.Communication).
namespace Calvotor.Sdk.ProtectedService.Communication.Commands
{
    /// <summary>
    /// A substatus (protection update, scan, settings) reported to Windows Security Center.
    /// </summary>
    public enum WscSecurityProductSubstatus
    {
        NONE,
        ACTION,
        SNOOZE,
        EXPIRED
    }
}
