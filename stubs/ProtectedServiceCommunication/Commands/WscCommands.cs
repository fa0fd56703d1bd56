// Stands in for the SDK's Security Center commands (Calvotor.Sdk.ProtectedService.Communication):
// the protected service registers the product with Windows Security Center and reports its state.
namespace Calvotor.Sdk.ProtectedService.Communication.Commands
{
    /// <summary>
    /// Registers the product with Security Center under its display name and remediation path.
    /// </summary>
    public sealed class RegisterCommand : Command
    {
        public RegisterCommand(string displayName, string remediationPath)
        {
            DisplayName = displayName;
            RemediationPath = remediationPath;
        }

        public string DisplayName { get; }

        public string RemediationPath { get; }
    }

    /// <summary>
    /// Removes the product from Security Center.
    /// </summary>
    public sealed class UnregisterCommand : Command
    {
    }

    /// <summary>
    /// Tells Security Center how many days the licence has left.
    /// </summary>
    public sealed class NotifyExpirationCommand : Command
    {
        public NotifyExpirationCommand(uint remainingDays)
        {
            RemainingDays = remainingDays;
        }

        public uint RemainingDays { get; }
    }

    /// <summary>
    /// Reports the product's state and whether its definitions are up to date.
    /// </summary>
    public sealed class UpdateStatusCommand : Command
    {
        public UpdateStatusCommand(WscSecurityProductState state, bool upToDate)
        {
            State = state;
            UpToDate = upToDate;
        }

        public WscSecurityProductState State { get; }

        public bool UpToDate { get; }
    }

    /// <summary>
    /// Reports the protection update substatus.
    /// </summary>
    public sealed class UpdateProtectionUpdateSubstatusCommand : Command
    {
        public UpdateProtectionUpdateSubstatusCommand(WscSecurityProductSubstatus substatus)
        {
            Substatus = substatus;
        }

        public WscSecurityProductSubstatus Substatus { get; }
    }

    /// <summary>
    /// Reports the scan substatus.
    /// </summary>
    public sealed class UpdateScanSubstatusCommand : Command
    {
        public UpdateScanSubstatusCommand(WscSecurityProductSubstatus substatus)
        {
            Substatus = substatus;
        }

        public WscSecurityProductSubstatus Substatus { get; }
    }

    /// <summary>
    /// Reports the settings substatus.
    /// </summary>
    public sealed class UpdateSettingsSubstatusCommand : Command
    {
        public UpdateSettingsSubstatusCommand(WscSecurityProductSubstatus substatus)
        {
            Substatus = substatus;
        }

        public WscSecurityProductSubstatus Substatus { get; }
    }
}
