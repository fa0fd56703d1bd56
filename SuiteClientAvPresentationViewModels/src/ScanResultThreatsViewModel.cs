/*
 * Shows the threats found by the current scan and lets the user delete or ignore all of them
 * through the quarantine, then leaves the screen by submitting itself to the workflow. Each threat
 * in the aggregated scan info becomes a child item view model, while the bulk actions read their
 * threats from the current scan data. Subscriptions keep elapsed time and scanned-file count in
 * step with the aggregated info, refresh whether the bulk commands can run, and navigate back once
 * no threats remain. Cleanup disposes the aggregated info.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Foundation.Sdk.Presentation.Threading;
using Foundation.Sdk.Presentation.ViewModels;
using Suite.Client.Av;
using Suite.Client.Presentation.ViewModels.Toasts;
using Suite.Client.Presentation.Workflows;
using Foundation.Common.Collections;
using Foundation.Common.Extensions;
using Foundation.Sdk.Presentation.ViewModels.Tracking;
using Suite.Common.Av.Communication;

namespace Suite.Client.Av.Presentation.ViewModels;

internal sealed class ScanResultThreatsViewModel : ViewModel, IScanResultThreatsViewModel
{
    private readonly ICurrentScanData _currentScanData;
    private readonly ICurrentScansAggregatedInfo _currentScansAggregatedInfo;
    private readonly AsyncCommand _deleteAllCommand;
    private readonly AsyncCommand _ignoreAllCommand;
    private readonly IUIThreadScheduler _mainThreadScheduler;
    private readonly IMessageToastService _messageToastService;
    private readonly IQuarantine _quarantine;
    private readonly IWorkflowDataAcceptor _workflowDataAcceptor;
    private readonly IPresentationCommand _backCommand;

    public ScanResultThreatsViewModel(
        IQuarantine quarantine,
        IWorkflowDataAcceptor workflowDataAcceptor,
        IQuarantineItemViewModelFactory threatItemFactory,
        IUIThreadScheduler mainThreadScheduler,
        IMessageToastService messageToastService,
        ICurrentScanData currentScanData,
        ICurrentScansAggregatedInfo currentScansAggregatedInfo)
    {
        Check.NotNull(threatItemFactory);
        Check.NotNull(currentScansAggregatedInfo);

        _quarantine = Check.NotNull(quarantine);
        _workflowDataAcceptor = Check.NotNull(workflowDataAcceptor);
        _mainThreadScheduler = Check.NotNull(mainThreadScheduler);
        _messageToastService = Check.NotNull(messageToastService);
        _currentScanData = Check.NotNull(currentScanData);
        _currentScansAggregatedInfo = currentScansAggregatedInfo;

        // Neither bulk command can run while the quarantine is removing or ignoring, or while the
        // other command is busy. If a predicate runs before the other command is assigned, `?.`
        // yields null, the comparison with false fails, and the command reports that it cannot
        // execute.
        _deleteAllCommand = new AsyncCommand(DeleteAll, () => !_quarantine.IsRemovingOrIgnoring && _ignoreAllCommand?.IsBusy == false);
        _ignoreAllCommand = new AsyncCommand(IgnoreAll, () => !_quarantine.IsRemovingOrIgnoring && _deleteAllCommand?.IsBusy == false);
        _backCommand = new AsyncCommand(Back);

        // Each threat item is projected into its own view model, and the `onRemoved` callback is
        // passed for every item view model created here.
        Threats = currentScansAggregatedInfo.QuarantinedThreats
            .Select(item => threatItemFactory.Create(item, workflowDataAcceptor), onRemoved: vm => vm.Cleanup());
    }

    public IPresentationCommand DeleteAllCommand => _deleteAllCommand;

    public IPresentationCommand IgnoreAllCommand => _ignoreAllCommand;

    public IPresentationCommand BackCommand => _backCommand;

    [Child]
    public IObservableReadOnlyCollection<IQuarantineItemViewModel> Threats { get; }

    public TimeSpan ElapsedTime => _currentScansAggregatedInfo.ElapsedTime;

    public long FilesScannedCount => _currentScansAggregatedInfo.FilesScannedCount;

    public bool IsDeleteAllAvailable => Threats.Count > 0;

    protected override IEnumerable<IDisposable> ProvideSubscriptions()
    {
        // Runs on every change in the count, but ThreatsCountChanged navigates only when the count
        // reaches zero.
        yield return Bind(() => Threats.Count, ThreatsCountChanged);
        yield return Bind(() => _currentScansAggregatedInfo.ElapsedTime, () => ElapsedTime);
        yield return Bind(() => _currentScansAggregatedInfo.FilesScannedCount, () => FilesScannedCount);
        // Changes in quarantine state reach the commands through the UI thread scheduler, while
        // the busy-state bindings below notify directly.
        yield return Bind(() => _quarantine.IsRemovingOrIgnoring, () => _mainThreadScheduler.Invoke(_ignoreAllCommand.NotifyCanExecuteChanged));
        yield return Bind(() => _quarantine.IsRemovingOrIgnoring, () => _mainThreadScheduler.Invoke(_deleteAllCommand.NotifyCanExecuteChanged));
        // Cross-wiring means starting or finishing one bulk command makes the other re-check
        // whether it can execute.
        yield return Bind(() => _deleteAllCommand.IsBusy, _ignoreAllCommand.NotifyCanExecuteChanged);
        yield return Bind(() => _ignoreAllCommand.IsBusy, _deleteAllCommand.NotifyCanExecuteChanged);
    }

    protected override void OnCleanup()
    {
        // The injected aggregated info is disposed here, so it should not be used after this view
        // model is cleaned up.
        _currentScansAggregatedInfo.Dispose();
    }

    private async Task IgnoreAll()
    {
        // Copying to an array gives the quarantine a fixed set even if the live collection changes
        // while items are being ignored.
        var items = _currentScanData.QuarantinedThreats.ToArray();
        if (await _quarantine.IgnoreAsync(items).ConfigureAwait(false))
        {
            // The toast appears only when the quarantine call returns true.
            _messageToastService.Show(ToastConstants.QuarantineIgnoreCommandFinishedToastId, false, TrackingKeys.ObjectDetails, false);
        }
    }

    private async Task DeleteAll()
    {
        var items = _currentScanData.QuarantinedThreats.ToArray();
        if (await _quarantine.RemoveAsync(items).ConfigureAwait(false))
        {
            _messageToastService.Show(ToastConstants.QuarantineRemoveCommandFinishedToastId, false, TrackingKeys.ObjectDetails, false);
        }
    }

    /// <summary>
    /// Because this method is async void, no caller observes the navigation task or its exceptions.
    /// It checks the current scan data rather than Threats, so navigation happens only when that
    /// collection is empty, for example after Delete All has removed every item.
    /// </summary>
    private async void ThreatsCountChanged()
    {
        if (_currentScanData.QuarantinedThreats.Count == 0)
        {
            await NavigateBack().ConfigureAwait(false);
        }
    }

    private Task Back()
    {
        return NavigateBack();
    }

    /// <summary>
    /// Submitting this view model as workflow data is how the screen is left; both the Back command
    /// and the automatic return on an empty list use this path.
    /// </summary>
    private Task NavigateBack()
    {
        return _workflowDataAcceptor.SubmitAsync(WorkflowData.From(this));
    }
}
