/*
 * Plans an install and requests Processing once PlanComplete arrives, as the not-present runner
 * does. The difference is that a run resumed after a reboot skips waiting for an install request.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common.Threading;
using Foundation.Installer.Bootstrapper.Automaton.Base;
using Foundation.Installer.Bootstrapper;
using Foundation.Installer.Bootstrapper.Automaton;
using Foundation.Installer.Bootstrapper.Automaton.Base;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Foundation.Installer.Bootstrapper.Automaton.StateRunners
{
	[UsedImplicitly]
	internal class StartupUpgradeInstallerStateRunner : IStartupUpgradeInstallerStateRunner
	{
		private readonly IPlanControl _planControl;

		private readonly BootstrapperApplication _bootstrapper;

		private readonly IInstallSequenceRequests _requests;

		public StartupUpgradeInstallerStateRunner(IPlanControl planControl, BootstrapperApplication bootstrapper, IInstallSequenceRequests requests)
		{
			_planControl = Check.NotNull(planControl, "planControl");
			_bootstrapper = Check.NotNull(bootstrapper, "bootstrapper");
			_requests = Check.NotNull(requests, "requests");
		}

		public async Task RunAsync(IStateBase<InstallerStage> state, object data, CancellationToken cancellationToken)
		{
			// When Command.Resume is Reboot, planning starts at once with no request. Any other
			// resume type waits for the install request first.
			if (_bootstrapper.Command.Resume != ResumeType.Reboot)
			{
				await _requests.WaitForInstallRequestedAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
			}
			await TaskServices.WaitForEventAsync<PlanCompleteEventArgs>(delegate
			{
				// Planning always uses PlanAction.Install here, because this runner has no
				// separate upgrade action.
				_planControl.Plan(PlanAction.Install);
				return Task.CompletedTask;
			}, delegate(EventHandler<PlanCompleteEventArgs> handler)
			{
				_bootstrapper.PlanComplete += handler;
			}, delegate(EventHandler<PlanCompleteEventArgs> handler)
			{
				_bootstrapper.PlanComplete -= handler;
			}, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
			// The transition is requested only after PlanComplete, and it carries no data.
			state.RequestTransitionTo(InstallerStage.Processing);
		}
	}
}
