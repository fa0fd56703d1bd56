/*
 * A view model for a running on-demand scan that shows its progress, scan type, paused state and
 * shutdown-after-scan setting. Pause, resume and stop never act on the scan directly; each submits
 * this view model's workflow data, tagged with a scan workflow action, to the workflow data
 * acceptor. Subscriptions re-raise Progress and recompute IsPaused when scan data or status
 * change, and OnInitialize runs the same updates once for the starting values. Stopping first asks
 * for confirmation in a dialog whose cancellation token is shared, under a lock, with
 * status-change handlers and cleanup.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Calvotor.Abstractions.Engine;
using Calvotor.Abstractions.OnDemandScan;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Primitives;
using Foundation.Composition.Annotations;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Suite.Client.Av.Presentation.Workflows.Scan;
using Suite.Client.Presentation.ViewModels.Dialogs;
using Suite.Client.Presentation.Workflows;
using Suite.Common.Av;

namespace Suite.Client.Av.Presentation.ViewModels;

internal sealed class ScanProgressViewModel : ViewModel, IScanProgressViewModel
{
    private readonly IWorkflowDataAcceptor _workflowDataAcceptor;

    private readonly ICurrentScanData CurrentScanData;

    private readonly IAntivirusStatusInfo StatusInfo;

    private readonly IMessageDialogService MessageDialogService;

    private readonly IScanSettings ScanSettings;

    /// <summary>
    /// Guards CancellationTokenSource, which OnStopScanAsync creates and StopScanRequest may cancel
    /// from a status-change callback or from cleanup.
    /// </summary>
    private readonly object _lock = new();

    private bool _IsPaused;

    /// <summary>
    /// Set only while the stop confirmation dialog is pending; StopScanRequest cancels it, disposes
    /// it and resets it to null.
    /// </summary>
    private CancellationTokenSource? CancellationTokenSource;

    private IScanInfoViewModel _details = null!;

    public ScanProgressViewModel(IWorkflowDataAcceptor workflowDataAcceptor, ICurrentScanData currentScanData, IAntivirusStatusInfo statusInfo, IMessageDialogService messageDialogService, IScanSettings scanSettings)
    {
        Check.NotNull(workflowDataAcceptor);
        Check.NotNull(currentScanData);
        Check.NotNull(statusInfo);
        Check.NotNull(messageDialogService);

        _workflowDataAcceptor = workflowDataAcceptor;
        CurrentScanData = currentScanData;
        StatusInfo = statusInfo;
        MessageDialogService = messageDialogService;
        ScanSettings = scanSettings;

        ResumeCommand = new AsyncCommand(OnResumeScanAsync);
        PauseCommand = new AsyncCommand(OnPauseScanAsync);
        StopCommand = new AsyncCommand(OnStopScanAsync);
    }

    [Child]
    [ExternallyAttribute]
    public IScanInfoViewModel Details
    {
        get => _details;
        private set => _details = value;
    }

    /// <summary>
    /// Reads straight through to the current scan data and keeps no copy, so OnUpdateCurrentInfo
    /// only has to raise the change notification.
    /// </summary>
    public Percentage Progress => CurrentScanData.Progress;

    public OnDemandScanType ScanType => ScanSettings.ScanType;

    public bool IsPaused
    {
        get => _IsPaused;
        private set => SetProperty(ref _IsPaused, value);
    }

    /// <summary>
    /// Command invoked to resume the currently running scan.
    /// </summary>
    public IPresentationCommand ResumeCommand { get; }

    public bool ShutdownAfterScan
    {
        get => ScanSettings.ShutdownAfterScan;
        set
        {
            // The notification is raised before the setting is written; the binding in
            // ProvideSubscriptions also reflects outside changes to the setting through this
            // property.
            RaisePropertySet(value);
            ScanSettings.ShutdownAfterScan = value;
        }
    }

    /// <summary>
    /// Command invoked to pause the currently running scan.
    /// </summary>
    public IPresentationCommand PauseCommand { get; }

    /// <summary>
    /// Command invoked to stop the currently running scan.
    /// </summary>
    public IPresentationCommand StopCommand { get; }

    protected override IEnumerable<IDisposable> ProvideSubscriptions()
    {
        yield return Bind(() => ScanSettings.ShutdownAfterScan, () => ShutdownAfterScan);

        // update the current information
        yield return Bind(() => CurrentScanData.Progress, OnUpdateCurrentInfo);

        // update the provided values
        yield return Bind(() => StatusInfo.ScanState, OnUpdateScanState);
    }

    protected override void OnInitialize()
    {
        // updating the current details
        OnUpdateCurrentInfo();

        // updating the scanning state
        OnUpdateScanState();
    }

    protected override void OnCleanup()
    {
        // cleaning up
        StopScanRequest();

        // finally call the base implementation
        base.OnCleanup();
    }

    private void OnUpdateCurrentInfo()
    {
        RaisePropertyChanged(nameof(Progress));
    }

    private void OnUpdateScanState()
    {
        // Only the Paused state counts; Scanning or any other state sets IsPaused to false.
        IsPaused = StatusInfo.ScanState == AvOnDemandScanState.Paused;
    }

    private async Task OnPauseScanAsync()
    {
        await _workflowDataAcceptor.SubmitAsync(WorkflowData.From(this) with {Action = ScanWorkflowActions.PauseScan}).ConfigureAwait(false);
    }

    private async Task OnResumeScanAsync()
    {
        await _workflowDataAcceptor.SubmitAsync(WorkflowData.From(this) with {Action = ScanWorkflowActions.ResumeScan}).ConfigureAwait(false);
    }

    private async Task OnStopScanAsync()
    {
        // The token is captured inside the lock, so a concurrent StopScanRequest that nulls the
        // field cannot leave this method without one.
        CancellationToken token;
        lock (_lock)
        {
            CancellationTokenSource = new CancellationTokenSource();
            token = CancellationTokenSource.Token;
        }

        // Disposing the bag on return removes both bindings on either path, so UpdateScanningState
        // stops reacting once the dialog is over.
        using var bag = new DisposableBag(2);
        bag.Add(StatusInfo.Bind(info => info.ScanState, UpdateScanningState));
        bag.Add(StatusInfo.Bind(info => info.EngineState, UpdateScanningState));

        // The stop is submitted only when the dialog returns true; any other result returns
        // without touching the scan.
        if (!MessageDialogService.ShowDialog("Message_StopScan_Title",
                                             "Message_StopScan_Text",
                                             "StopScanDialog",
                                             new CustomDialogButtonParameters("Action_Yes", "StopScanDialog.Yes"),
                                             new CustomDialogButtonParameters("Action_No", "StopScanDialog.No"),
                                             token))
        {
            return;
        }

        // request stopping the scan
        await _workflowDataAcceptor.SubmitAsync(WorkflowData.From(this) with {Action = ScanWorkflowActions.StopScan}).ConfigureAwait(false);
    }

    /// <summary>
    /// For example, if the scan moves from Scanning to Paused, or the engine leaves Initialized,
    /// while the dialog is open, the token is cancelled so the dialog can close.
    /// </summary>
    private void UpdateScanningState()
    {
        // once the scan is no longer active or the engine is no longer running, cancel the request
        if (StatusInfo.ScanState != AvOnDemandScanState.Scanning || StatusInfo.EngineState != EngineState.Initialized)
        {
            // cleaning up
            StopScanRequest();
        }
    }

    private void StopScanRequest()
    {
        lock (_lock)
        {
            // With no pending dialog or a token already cancelled there is nothing to do, so
            // repeated calls from either binding or from cleanup are harmless.
            if (CancellationTokenSource == null || CancellationTokenSource.IsCancellationRequested)
            {
                return;
            }

            CancellationTokenSource.Cancel();
            CancellationTokenSource.Dispose();
            // Clearing the field makes later calls take the early return instead of touching a
            // disposed source.
            CancellationTokenSource = null;
        }
    }
}
