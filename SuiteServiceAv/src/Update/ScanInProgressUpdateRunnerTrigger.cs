/*
 * Raises UpdateTriggered when the scan-in-progress guard changes from blocking updates to allowing
 * them. The constructor subscribes to scan state changes and evaluates once. Each StateChanged
 * event asks the guard again instead of reading the event's value.
 */
using System;
using Foundation.Annotations;
using Foundation.Update.Runner;
using Foundation;
using Foundation.Common;
using Calvotor.Abstractions.OnDemandScan;

namespace Suite.Service.Av.Update;

internal sealed class ScanInProgressUpdateRunnerTrigger : IUpdateRunnerTrigger, IDisposable
{
    private readonly IOnDemandScanStateProvider _onDemandScanStateProvider;
    private readonly ScanInProgressUpdateRunnerGuard _scanInProgressUpdateRunnerGuard;
    /// <summary>
    /// Starts true, so the constructor's first evaluation never fires. If a scan is already running
    /// at that point, false is stored, so the end of that scan does fire.
    /// </summary>
    private bool _lastState = true;

    public event EventHandler? UpdateTriggered;

    public ScanInProgressUpdateRunnerTrigger(
        IOnDemandScanStateProvider onDemandScanStateProvider,
        ScanInProgressUpdateRunnerGuard scanInProgressUpdateRunnerGuard)
    {
        _onDemandScanStateProvider = Check.NotNull(onDemandScanStateProvider, nameof(onDemandScanStateProvider));
        _scanInProgressUpdateRunnerGuard = Check.NotNull(scanInProgressUpdateRunnerGuard, nameof(scanInProgressUpdateRunnerGuard));

        _onDemandScanStateProvider.StateChanged += OnStateChanged;

        Evaluate();
    }

    public void Dispose()
    {
        _onDemandScanStateProvider.StateChanged -= OnStateChanged;
    }

    private void OnStateChanged(object? sender, ValueEventArgs<AvOnDemandScanState> e)
    {
        Evaluate();
    }

    private void Evaluate()
    {
        var updateAllowed = _scanInProgressUpdateRunnerGuard.GetUpdateAllowed(out _);

        // Example: Running gives allowed false and stores false. A later change to an allowed
        // state sees true against false and fires once. Further allowed states fire nothing.
        if (updateAllowed && !_lastState)
        {//on transition from blocked to allowed fire the event
            UpdateTriggered?.Invoke(this, EventArgs.Empty);
        }

        _lastState = updateAllowed;
    }
}
