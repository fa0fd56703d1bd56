/*
 * Drives the antivirus step of onboarding with three commands, each of which ends by submitting a
 * new OnboardingData to the workflow acceptor. The schedule command first presents the first-scan
 * scheduling prompt. The start command first asks the scan scheduler for an immediate quick scan.
 * The skip command only submits. On initialization, before any command runs, the
 * SkipScheduleFirstScan consent identity is passed to the consent historian.
 */
using System;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Suite.Client.Av;
using Suite.Client.Consent;
using Suite.Client.Presentation.Workflows.Main.Onboarding;
using Suite.Common.Av;

namespace Suite.Client.Av.Presentation.ViewModels
{
    internal sealed class AvOnboardingViewModel
        : ViewModel,
            IAvOnboardingViewModel
    {
        private readonly IWorkflowDataAcceptor _workflowDataAcceptor;
        private readonly IScheduleFirstScanPromptPresenter _scheduleFirstScanPresenter;
        private readonly IScanScheduler _scanScheduler;
        private readonly IUserConsentHistorian _userConsentHistorian;

        /// <summary>
        /// These commands are built once in the constructor and exposed through read-only
        /// properties, so bindings always see the same command instances.
        /// </summary>
        private readonly IPresentationCommand _scheduleScanCommand;
        private readonly IPresentationCommand _startScanCommand;
        private readonly IPresentationCommand _skipCommand;

        public AvOnboardingViewModel(
            IWorkflowDataAcceptor workflowDataAcceptor,
            IScheduleFirstScanPromptPresenter scheduleFirstScanPresenter,
            IScanScheduler scanScheduler,
            IUserConsentHistorian userConsentHistorian
        )
        {
            Check.NotNull(workflowDataAcceptor, nameof(workflowDataAcceptor));
            Check.NotNull(scheduleFirstScanPresenter, nameof(scheduleFirstScanPresenter));
            Check.NotNull(scanScheduler, nameof(scanScheduler));
            Check.NotNull(userConsentHistorian, nameof(userConsentHistorian));

            _workflowDataAcceptor = workflowDataAcceptor;
            _scheduleFirstScanPresenter = scheduleFirstScanPresenter;
            _scanScheduler = scanScheduler;
            _userConsentHistorian = userConsentHistorian;

            _scheduleScanCommand = new AsyncCommand(ScheduleScanAsync);
            _startScanCommand = new AsyncCommand(StartScanAsync);
            _skipCommand = new AsyncCommand(SkipAsync);
        }

        public IPresentationCommand ScheduleScanCommand => _scheduleScanCommand;

        public IPresentationCommand StartScanCommand => _startScanCommand;

        public IPresentationCommand SkipCommand => _skipCommand;

        /// <summary>
        /// Runs on initialization, so the historian's Acquired call for SkipScheduleFirstScan
        /// happens whichever command the user later picks, including schedule or start.
        /// </summary>
        protected override void OnInitialize()
        {
            _userConsentHistorian.Acquired(UserConsentIdentities.SkipScheduleFirstScan);
        }

        private async Task ScheduleScanAsync()
        {
            // The prompt is presented before the workflow advances; nothing after the await
            // touches view state, so ConfigureAwait(false) only lets the continuation resume off
            // the captured context.
            _scheduleFirstScanPresenter.Present();
            await _workflowDataAcceptor.SubmitAsync(new OnboardingData()).ConfigureAwait(false);
        }

        private async Task StartScanAsync()
        {
            // TimeSpan.Zero asks for the quick scan with no delay instead of at a later time.
            _scanScheduler.Schedule(OnDemandScanType.Quick, TimeSpan.Zero);
            await _workflowDataAcceptor.SubmitAsync(new OnboardingData()).ConfigureAwait(false);
        }

        private async Task SkipAsync()
        {
            await _workflowDataAcceptor.SubmitAsync(new OnboardingData()).ConfigureAwait(false);
        }
    }
}
