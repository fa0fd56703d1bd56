/*
 * Presents recent activity entries and lets the user clear them all or go back. It takes a shared
 * activity source from a singleton factory and builds a filtered, projected collection of item
 * view models from it. The clear-all command is enabled only while that collection is non-empty,
 * and a binding on the source item count asks for that to be re-checked on the UI thread
 * scheduler. Clearing first asks for confirmation in a dialog, then reports success or failure
 * with a toast. Cleanup disposes the token that the factory returned alongside the activity
 * source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common.Collections;
using Foundation.Common.Time;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.Threading;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Foundation.Sdk.Presentation.ViewModels.Tracking;
using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using CanBeNullAttribute = JetBrains.Annotations.CanBeNullAttribute;
using Suite.Client.Presentation.ViewModels.Dialogs;
using Suite.Client.Presentation.ViewModels.Toasts;
using Suite.Client.Presentation.Workflows;
using Suite.Common.Av.Activity;

namespace Suite.Client.Av.Presentation.ViewModels
{
    internal sealed class ActivityViewModel
        : ViewModel, IActivityViewModel
    {
        private readonly IActivity                       m_Activity;
        private readonly IMessageToastService            m_MessageToastService;
        private readonly IMessageDialogService           m_MessageDialogService;
        private readonly IWorkflowDataAcceptor           m_WorkflowDataAcceptor;
        private readonly IUIThreadScheduler              m_MainThreadScheduler;
        private readonly ICalendarTimeService            m_CalendarTimeService;
        private readonly AsyncCommand                    m_ClearAllCommand;
        private readonly IDisposable                     m_Subscriptions;
        private readonly IPresentationCommand            m_BackCommand;
        private readonly IObservableReadOnlyCollection<IActivityItemViewModel> m_Activities;

        public ActivityViewModel(
            [NotNull] ISingletonFactory<IActivity> activityFactory,
            [NotNull] IMessageToastService messageToastService,
            [NotNull] IMessageDialogService messageDialogPresenter,
            [NotNull] IWorkflowDataAcceptor workflowDataAcceptor,
            [NotNull] IUIThreadScheduler mainThreadScheduler,
            [NotNull] ICalendarTimeService calendarTimeService)
        {
            // GetOrCreate also hands back a disposable through the out parameter. It is kept in
            // m_Subscriptions and released in OnCleanup.
            m_Activity            = Check.NotNull(activityFactory,           nameof(activityFactory)).GetOrCreate(out m_Subscriptions);
            m_MessageToastService = Check.NotNull(messageToastService,       nameof(messageToastService));
            m_MessageDialogService= Check.NotNull(messageDialogPresenter,    nameof(messageDialogPresenter));
            m_WorkflowDataAcceptor= Check.NotNull(workflowDataAcceptor,      nameof(workflowDataAcceptor));
            m_MainThreadScheduler = Check.NotNull(mainThreadScheduler,       nameof(mainThreadScheduler));
            m_CalendarTimeService = Check.NotNull(calendarTimeService,       nameof(calendarTimeService));

            // Items are kept when their type is not None and their timestamp plus 30 days is at or
            // after the current time. For example, with the current time at day 31, an item from
            // day 1 is kept (1 + 30 = 31) and an item from day 0 is dropped. Each kept item is
            // wrapped in an ActivityItemViewModel, with Cleanup passed as the view model's
            // delegate to the projection.
            m_Activities = m_Activity.Items
                .Filter(d => d.ActivityType != ActivityType.None
                             && d.Timestamp + TimeSpan.FromDays(30) >= m_CalendarTimeService.GetCurrent())
                .Select(item => new ActivityItemViewModel(item), vm => vm.Cleanup());

            m_ClearAllCommand = new AsyncCommand(DoClearAllAsync, CanClearAll);
            m_BackCommand     = new AsyncCommand(DoBackAsync);
        }

        public IPresentationCommand ClearAllCommand => m_ClearAllCommand;
        public IPresentationCommand BackCommand     => m_BackCommand;

        [Child]public IObservableReadOnlyCollection<IActivityItemViewModel> Activities => m_Activities;

        protected override IEnumerable<IDisposable> ProvideSubscriptions()
        {
            // This binding watches the count of the unfiltered source items. When it changes, the
            // can-execute notification is marshalled through the main thread scheduler.
            yield return Bind(() => m_Activity.Items.Count, () => m_MainThreadScheduler.Invoke(m_ClearAllCommand.NotifyCanExecuteChanged));
        }

        protected override void OnCleanup()
        {
            // This releases the token obtained from the factory before the base cleanup runs.
            m_Subscriptions.Dispose();
            base.OnCleanup();
        }

        private async Task DoClearAllAsync()
        {
            // The method returns without clearing anything unless ShowDialog returns true.
            if(!m_MessageDialogService.ShowDialog(
                ActivityViewModelStrings.Default.Dialog_ClearAll_Title,
                ActivityViewModelStrings.Default.Dialog_ClearAll_Message,
                MessageDialogKeys.Instance.ClearAllActivityDialog,
                new CustomDialogButtonParameters(ActivityViewModelStrings.Default.Dialog_Clear_Button, TrackingKeys.Instance.ClearAllActivityConfirmButton),
                new CustomDialogButtonParameters(ActivityViewModelStrings.Default.Dialog_Cancel_Button, TrackingKeys.Instance.ClearAllActivityCancelButton)))
                return;

            // Because of ConfigureAwait(false), the toast calls after this await may run away from
            // the UI thread.
            if (await m_Activity.ClearAllAsync().ConfigureAwait(false))
                m_MessageToastService.ShowSuccess(ActivityViewModelStrings.Default.Toast_ClearAllActivityDone,
                    TrackingKeys.Instance.ClearAllActivityDoneToast);
            else
                m_MessageToastService.ShowError(ActivityViewModelStrings.Default.Toast_ClearAllActivityFailed,
                    TrackingKeys.Instance.ClearAllActivityFailedToast);
        }

        /// <summary>
        /// This counts the filtered collection, so items of type None or items older than 30 days
        /// do not enable the command.
        /// </summary>
        private bool CanClearAll()
            => Activities.Count > 0;

        [CanBeNull]
        private Task DoBackAsync()
            => m_WorkflowDataAcceptor.SubmitAsync(WorkflowData.From(this));
    }
}
