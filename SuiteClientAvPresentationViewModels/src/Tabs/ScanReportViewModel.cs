/*
 * View model for a scan report tab. It exposes the elapsed time and files-scanned count, a list of
 * quarantined threats projected into item view models, and two async commands that remove or
 * ignore every quarantined threat of the current scan. The two commands exclude each other: each
 * is disabled while the quarantine reports a remove or ignore in progress, or while the other
 * command is busy. Subscriptions re-raise their CanExecute state when those conditions change.
 * Cleanup disposes the aggregated scan info.
 */
using Foundation.Annotations;
using Foundation.Common.Collections;
using Foundation.Common.Extensions;
using Foundation.Composition.Annotations;
using Foundation.Composition.Extensibility;
using Foundation.Sdk.Presentation.Threading;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Foundation.Sdk.Presentation.ViewModels.Tracking;
using Suite.Common.Av.Communication;

namespace Suite.Client.Av.Presentation.ViewModels.Tabs
{
    internal sealed class ScanReportViewModel : ViewModel, IScanReportViewModel
    {
        private readonly ICurrentScanData _currentScanData;
        private readonly ICurrentScansAggregatedInfo _currentScansAggregatedInfo;
        private readonly AsyncCommand _deleteAllCommand;
        private readonly AsyncCommand _ignoreAllCommand;
        private readonly IUIThreadScheduler _mainThreadScheduler;
        private readonly Suite.Client.Presentation.ViewModels.Toasts.IMessageToastService _messageToastService;
        private readonly IQuarantine _quarantine;
        private readonly Foundation.Common.Collections.IObservableReadOnlyCollection<IQuarantineItemViewModel> _threats;
        private IScanInfoViewModel? _details;

        public ScanReportViewModel(IQuarantine quarantine, IWorkflowDataAcceptor workflowDataAcceptor, IQuarantineItemViewModelFactory threatItemFactory, IUIThreadScheduler mainThreadScheduler, Suite.Client.Presentation.ViewModels.Toasts.IMessageToastService messageToastService, ICurrentScanData currentScanData, ICurrentScansAggregatedInfo currentScansAggregatedInfo)
        {
            _ = Check.NotNull(threatItemFactory, nameof(threatItemFactory));
            _ = Check.NotNull(currentScansAggregatedInfo, nameof(currentScansAggregatedInfo));
            _quarantine = Check.NotNull(quarantine, nameof(quarantine));
            _mainThreadScheduler = Check.NotNull(mainThreadScheduler, nameof(mainThreadScheduler));
            _messageToastService = Check.NotNull(messageToastService, nameof(messageToastService));
            _currentScanData = Check.NotNull(currentScanData, nameof(currentScanData));
            _currentScansAggregatedInfo = currentScansAggregatedInfo;
            // Both commands are built before the fields their predicates read are final, which is
            // why CanDeleteAll and CanIgnoreAll use null-conditional access on the other command.
            _deleteAllCommand = new AsyncCommand(OnDeleteAllExecuted, CanDeleteAll);
            _ignoreAllCommand = new AsyncCommand(OnIgnoreAllExecuted, CanIgnoreAll);
            // Each aggregated quarantined threat becomes an item view model built by the factory
            // with the workflow data acceptor. The projection is also given a delegate that calls
            // Cleanup on an item view model.
            _threats = _currentScansAggregatedInfo.QuarantinedThreats.Select(item => threatItemFactory.Create(item, workflowDataAcceptor), static vm => vm.Cleanup());
        }

        public string Header => Suite.Client.Localization.Properties.Aura.Resources.ScanReport_Title;

        public Foundation.Sdk.Presentation.ViewModels.Commands.IPresentationCommand DeleteAllCommand => _deleteAllCommand;

        public Foundation.Sdk.Presentation.ViewModels.Commands.IPresentationCommand IgnoreAllCommand => _ignoreAllCommand;

        public System.TimeSpan ElapsedTime => _currentScansAggregatedInfo.ElapsedTime;

        public long FilesScannedCount => _currentScansAggregatedInfo.FilesScannedCount;

        [Child]
        public Foundation.Common.Collections.IObservableReadOnlyCollection<IQuarantineItemViewModel> Threats => _threats;

        [Child]
        [Externally]
        public IScanInfoViewModel Details
        {
            // The null-forgiving getter returns null until a value has been assigned through the
            // private setter.
            get => _details!;
            private set => _details = value;
        }

        protected override System.Collections.Generic.IEnumerable<System.IDisposable> ProvideSubscriptions()
        {
            // Each Bind pairs a source expression with the property or action to refresh when it
            // changes. The yielded disposables form the view model's subscriptions.
            yield return Bind(() => _currentScansAggregatedInfo.ElapsedTime, () => ElapsedTime);
            yield return Bind(() => _currentScansAggregatedInfo.FilesScannedCount, () => FilesScannedCount);

            // The quarantine's busy flag is watched twice: once to re-evaluate IgnoreAll and once
            // to re-evaluate DeleteAll.
            yield return Bind(() => _quarantine.IsRemovingOrIgnoring, () => NotifyCanExecuteCommands());
            yield return Bind(() => _quarantine.IsRemovingOrIgnoring, () => NotifyDeleteAllCanExecuteChanged());
            // When one command's busy state changes, the other re-evaluates its CanExecute, so the
            // two commands cannot run at the same time.
            yield return Bind(() => _deleteAllCommand.IsBusy, () => _ignoreAllCommand.NotifyCanExecuteChanged());
            yield return Bind(() => _ignoreAllCommand.IsBusy, () => _deleteAllCommand.NotifyCanExecuteChanged());
        }

        protected override void OnCleanup()
        {
            // The view model owns the aggregated info it received and disposes it here.
            _currentScansAggregatedInfo.Dispose();
        }

        private async System.Threading.Tasks.Task OnDeleteAllExecuted()
        {
            // The threats are copied to an array first, so the quarantine works on a fixed
            // snapshot. Because of ConfigureAwait(false), the toast after the await may be shown
            // on a thread-pool thread. It appears only when RemoveAsync returns true.
            var items = _currentScanData.QuarantinedThreats.ToArray();
            if (await _quarantine.RemoveAsync(items).ConfigureAwait(false))
            {
                _messageToastService.Show(Suite.Client.Localization.Properties.Aura.Resources.ScanReport_AllDeleted_Notification, false, TrackingKeys.QUARANTINE_DELETEALL_NOTIFICATION_TOAST);
            }
        }

        private async System.Threading.Tasks.Task OnIgnoreAllExecuted()
        {
            var items = _currentScanData.QuarantinedThreats.ToArray();
            // Mirrors delete-all: the snapshot is ignored, and a toast is shown only when
            // IgnoreAsync returns true.
            if (await _quarantine.IgnoreAsync(items).ConfigureAwait(false))
            {
                _messageToastService.Show(Suite.Client.Localization.Properties.Aura.Resources.ScanReport_AllIgnored_Notification, false, TrackingKeys.QUARANTINE_IGNOREALL_NOTIFICATION_TOAST);
            }
        }

        private void NotifyCanExecuteCommands()
        {
            // The notification is marshalled through the UI thread scheduler rather than raised on
            // the thread that reported the quarantine change.
            _mainThreadScheduler.Invoke(_ignoreAllCommand.NotifyCanExecuteChanged);
        }

        private void NotifyDeleteAllCanExecuteChanged()
        {
            _mainThreadScheduler.Invoke(_deleteAllCommand.NotifyCanExecuteChanged);
        }

        private bool CanDeleteAll()
        {
            // During construction of the delete command, _ignoreAllCommand is still null. Then
            // `null == false` evaluates to false, so delete-all reports that it cannot execute.
            return !_quarantine.IsRemovingOrIgnoring && _ignoreAllCommand?.IsBusy == false;
        }

        private bool CanIgnoreAll()
        {
            return !_quarantine.IsRemovingOrIgnoring && _deleteAllCommand?.IsBusy == false;
        }
    }
}
