/*
 * Presents the quarantined items and the bulk delete-all and ignore-all actions over them. The
 * constructor projects the quarantine's items, newest first, into item view models and builds the
 * commands; each bulk command is disabled while the quarantine is removing or ignoring or while
 * the other bulk command is busy. Subscriptions re-raise the update date and ask the UI thread to
 * re-check both commands whenever the removing-or-ignoring flag changes. A toast follows a bulk
 * action only when it reports success.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common.Debugging;
using Foundation.Common.Collections;
using Foundation.Composition.Annotations;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Foundation.Sdk.Presentation.Threading;
using Suite.Client.Av;
using Suite.Client.Localization.Properties.Aura;
using Suite.Client.Presentation.ViewModels.Toasts;
using Suite.Client.Presentation.Workflows;

namespace Suite.Client.Av.Presentation.ViewModels
{
    internal sealed class QuarantineViewModel : ViewModel, IQuarantineViewModel
    {
        private readonly IQuarantine quarantine;
        private readonly IMessageToastService messageToastService;
        private readonly IWorkflowDataAcceptor workflowDataAcceptor;
        private readonly IUIThreadScheduler mainThreadScheduler;
        private readonly IObservableReadOnlyCollection<IQuarantineItemViewModel> quarantined;

        private readonly AsyncCommand deleteAllCommand;
        private readonly AsyncCommand ignoreAllAsyncCommand;
        private readonly IPresentationCommand backCommand;

        public QuarantineViewModel(
            IQuarantine quarantine,
            IQuarantineItemViewModelFactory threatItemFactory,
            IMessageToastService messageToastService,
            IWorkflowDataAcceptor workflowDataAcceptor,
            IUIThreadScheduler mainThreadScheduler)
        {
            Check.NotNull(quarantine, nameof(quarantine));
            Check.NotNull(threatItemFactory, nameof(threatItemFactory));
            Check.NotNull(messageToastService, nameof(messageToastService));
            Check.NotNull(workflowDataAcceptor, nameof(workflowDataAcceptor));
            Check.NotNull(mainThreadScheduler, nameof(mainThreadScheduler));

            this.quarantine = quarantine;
            this.messageToastService = messageToastService;
            this.workflowDataAcceptor = workflowDataAcceptor;
            this.mainThreadScheduler = mainThreadScheduler;

            // Items are sorted by QuarantinedAt descending, so the most recently quarantined item
            // comes first; each item view model gets the same workflow acceptor, and Cleanup is
            // passed as the second delegate for its item view model.
            quarantined = quarantine.Items
                .OrderByDescending(x => x.QuarantinedAt)
                .Select(item => threatItemFactory.Create(item, workflowDataAcceptor), vm => vm.Cleanup());

            // The other command is read with ?. because ignoreAllAsyncCommand is still unassigned
            // when this lambda is created; the lambda only reads it later. For example, while
            // ignore all is busy, delete all reports false.
            deleteAllCommand = new AsyncCommand(DeleteAllAsync, () => !this.quarantine.IsRemovingOrIgnoring && !ignoreAllAsyncCommand?.IsBusy == true);
            ignoreAllAsyncCommand = new AsyncCommand(IgnoreAllAsync, () => !this.quarantine.IsRemovingOrIgnoring && !deleteAllCommand?.IsBusy == true);

            // Back has no can-execute condition and submits workflow data built from this view
            // model.
            backCommand = new AsyncCommand(() => this.workflowDataAcceptor.SubmitAsync(WorkflowData.From(this)));
        }

        public IPresentationCommand DeleteAllCommand => deleteAllCommand;
        public IPresentationCommand IgnoreAllCommand => ignoreAllAsyncCommand;
        public IPresentationCommand BackCommand => backCommand;

        /// <summary>
        /// Reads the quirk value on every access rather than caching it.
        /// </summary>
        public bool IsIgnoreAllAvailable => ((QuirkContainer)Quirks.Instance)[MsinfoQuirkDefinition.Name].Get<bool>(MsinfoQuirkDefinition.IsPruExperienceV2Enabled).Value;

        public DateTimeOffset UpdatedDate => quarantine.UpdatedDate;

        [Child]
        [Externally]
        public IIgnoredCardViewModel IgnoredCard { get; private set; }

        [Child]
        [Externally]
        public IActivityCardViewModel ActivityCard { get; private set; }

        [Child]
        public IObservableReadOnlyCollection<IQuarantineItemViewModel> Quarantined => quarantined;

        protected override IEnumerable<IDisposable> ProvideSubscriptions()
        {
            yield return Bind(() => quarantine.UpdatedDate, () => UpdatedDate);

            // Both bindings watch the same flag; the notifications go through the scheduler so
            // they are raised on the UI thread.
            yield return Bind(() => quarantine.IsRemovingOrIgnoring, () =>
            {
                mainThreadScheduler.Invoke(ignoreAllAsyncCommand.NotifyCanExecuteChanged);
            });

            yield return Bind(() => quarantine.IsRemovingOrIgnoring, () =>
            {
                mainThreadScheduler.Invoke(deleteAllCommand.NotifyCanExecuteChanged);
            });
        }

        private async Task DeleteAllAsync()
        {
            // ConfigureAwait(false) means the toast may be shown from a non-UI thread; a false
            // result shows nothing.
            var removeResult = await quarantine.RemoveAllAsync().ConfigureAwait(false);

            if (removeResult)
            {
                messageToastService.Show(Resources.ScanReport_AllDeleted_Notification, false, TrackingKeys.QUARANTINE_DELETEALL_NOTIFICATION_TOAST, false);
            }
        }

        private async Task IgnoreAllAsync()
        {
            // Same pattern as delete all: a toast is shown only when the quarantine reports true.
            var result = await quarantine.IgnoreAllAsync().ConfigureAwait(false);
            if (result)
            {
                messageToastService.Show(Resources.ScanReport_AllIgnored_Notification, false, TrackingKeys.QUARANTINE_IGNOREALL_NOTIFICATION_TOAST, false);
            }
        }
    }
}
