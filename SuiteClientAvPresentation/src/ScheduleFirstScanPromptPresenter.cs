/*
 * Shows a one-time prompt asking the user to schedule a first full scan. The dialog is built
 * around a view model from the factory, and the option the user selects drives both the scan
 * length and the tracking notes. Present shows the dialog and acts on the answer.
 * TryPresentAndAcquire wraps it with the consent history, so the prompt is skipped once the
 * ScheduleFirstScan consent is on record.
 */
namespace Suite.Client.Av.Presentation
{
    using System.Threading;
    using Foundation.Annotations;
    using Foundation.Composition.Lifetimes;
    using Foundation.Sdk.Composition;
    using Foundation.Sdk.Presentation.ViewModels.Tracking;
    using Suite.Client.Av.Presentation.ViewModels;
    using Suite.Client.Consent;
    using Suite.Client.Presentation.ViewModels.Dialogs;
    using Suite.Common.Av;

    internal class ScheduleFirstScanPromptPresenter : IScheduleFirstScanPromptPresenter
    {
        /// <summary>
        /// Creates a fresh view model for each Present call, so no selection carries over between
        /// prompts.
        /// </summary>
        private readonly IFactory<IScheduleFirstScanViewModel> _firstFirstScanViewModelFactory;
        private readonly IScanScheduler _scanScheduler;
        private readonly ICustomDialogPresenter _customDialogPresenter;
        private readonly IUserConsentHistorian _userConsentHistorian;

        public ScheduleFirstScanPromptPresenter(
            IScanScheduler scanScheduler,
            IUserConsentHistorian userConsentHistorian,
            ICustomDialogPresenter customDialogPresenter,
            IFactory<IScheduleFirstScanViewModel> firstScanViewModelFactory)
        {
            Check.NotNull(scanScheduler, nameof(scanScheduler));
            Check.NotNull(userConsentHistorian, nameof(userConsentHistorian));
            Check.NotNull(customDialogPresenter, nameof(customDialogPresenter));
            Check.NotNull(firstScanViewModelFactory, nameof(firstScanViewModelFactory));

            this._scanScheduler = scanScheduler;
            this._userConsentHistorian = userConsentHistorian;
            this._customDialogPresenter = customDialogPresenter;
            this._firstFirstScanViewModelFactory = firstScanViewModelFactory;
        }

        public bool Present()
        {
            // The same instance is passed to the dialog and read again after it closes, so the
            // user's selection is still available when the scan is scheduled.
            var vm = this._firstFirstScanViewModelFactory.Create();

            var parameters = CustomDialogParameters.Create(
                vm,
                AutomationIds.ScheduleFirstScanPrompt,
                (TrackingKey)TrackingIds.ScheduleFirstScanPrompt,
                new CustomDialogButtonParameters(
                    AutomationIds.ScheduleFirstScanPromptRemindLater,
                    (TrackingKey)TrackingIds.ScheduleFirstScanPromptRemindLater)
                {
                    NotesFunc = e =>
                    {
                        // The notes callback receives the dialog's content object, so it
                        // type-checks it and returns null for anything else rather than throwing.
                        if (e is IScheduleFirstScanViewModel viewModel)
                        {
                            // Attaches the key of the chosen option to the remind-later button's
                            // tracking event, recording which choice was showing when the user
                            // postponed.
                            return viewModel.SelectedOption.Key.Key;
                        }

                        return null;
                    }
                },
                new CustomDialogButtonParameters(
                    AutomationIds.ScheduleFirstScanPromptSchedule,
                    (TrackingKey)TrackingIds.ScheduleFirstScanPromptSchedule));

            // Blocks until the dialog closes; with CancellationToken.None, only the user's action
            // can end it.
            var confirmed = this._customDialogPresenter.ShowDialog(parameters, CancellationToken.None);

            // Only a confirmed dialog schedules a scan and records consent; otherwise the method
            // just returns false.
            if (confirmed)
            {
                // Schedules a full scan using the Duration of the selected option.
                this._scanScheduler.Schedule(OnDemandScanType.Full, vm.SelectedOption.Duration);
                this._userConsentHistorian.Acquired(UserConsentIdentities.ScheduleFirstScan);
            }

            return confirmed;
        }

        /// <summary>
        /// Shows the prompt at most once per consent history: a recorded ScheduleFirstScan consent
        /// skips it entirely.
        /// </summary>
        public void TryPresentAndAcquire()
        {
            if (!this._userConsentHistorian.HasAcquired(UserConsentIdentities.ScheduleFirstScan))
            {
                this.Present();
                // Records the consent whatever Present returned, so dismissing or postponing the
                // dialog also stops it from appearing again until that consent is reset.
                this._userConsentHistorian.Acquired(UserConsentIdentities.ScheduleFirstScan);
            }
        }
    }
}
