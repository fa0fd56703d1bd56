/*
 * Declares async operations to register or unregister a product by display name and remediation
 * path, then report its state, up-to-date flag, remaining days and three substatuses.
 */
using System;
using System.Threading.Tasks;

namespace Calvotor.Wsc;

public interface IWscAgent
{
    event EventHandler? InitializedChanged;

    bool Initialized { get; }

    Task RegisterAsync(string displayName, string remediationPath);
    Task UnregisterAsync();

    Task UpdateStatusAsync(SecurityState state, bool upToDate);
    Task NotifyExpirationAsync(int remainingDays);

    Task UpdateProtectionUpdateSubstatusAsync(ProductSubstatus substatus);
    Task UpdateScanSubstatusAsync(ProductSubstatus substatus);
    Task UpdateSettingsSubstatusAsync(ProductSubstatus substatus);
}
