/*
 * Update runner guard that denies updates while an on-demand scan is running or stopping, giving a
 * reason that names that state. It allows updates, with an empty reason, in every other scan
 * state.
 */
using Foundation.Annotations;
using Foundation.Update.Runner;
using Calvotor.Abstractions.OnDemandScan;

namespace Suite.Service.Av.Update;

internal sealed class ScanInProgressUpdateRunnerGuard : IUpdateRunnerGuard
{
    private readonly IOnDemandScanStateProvider _onDemandScanStateProvider;

    public ScanInProgressUpdateRunnerGuard(IOnDemandScanStateProvider onDemandScanStateProvider)
    {
        Check.NotNull(onDemandScanStateProvider, nameof(onDemandScanStateProvider));

        _onDemandScanStateProvider = onDemandScanStateProvider;
    }

    public bool GetUpdateAllowed(out string reason)
    {
        switch (_onDemandScanStateProvider.State)
        {
            case AvOnDemandScanState.Running:
                reason = "ScanInProgressGuard:scanning_disk_running";
                return false;
            case AvOnDemandScanState.Stopping:
                reason = "ScanInProgressGuard:scanning_disk_stopping";
                return false;
            // Covers every state not listed above, so only Running and Stopping block.
            default:
                reason = string.Empty;
                return true;
        }
    }
}
