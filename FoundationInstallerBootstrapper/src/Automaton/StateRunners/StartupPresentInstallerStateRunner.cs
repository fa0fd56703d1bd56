/*
 * Waits for whichever comes first: a repair, modify or uninstall request, or cancellation. It maps
 * the winner to a PlanAction and plans it. After PlanComplete arrives, it requests Processing with
 * that action as the transition data.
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
	internal class StartupPresentInstallerStateRunner : IStartupPresentInstallerStateRunner
	{
		private readonly IPlanControl _planControl;

		private readonly BootstrapperApplication _bootstrapper;

		private readonly IInstallSequenceRequests _requests;

		public StartupPresentInstallerStateRunner(IPlanControl planControl, BootstrapperApplication bootstrapper, IInstallSequenceRequests requests)
		{
			_planControl = Check.NotNull(planControl, "planControl");
			_bootstrapper = Check.NotNull(bootstrapper, "bootstrapper");
			_requests = Check.NotNull(requests, "requests");
		}

		public async Task RunAsync(IStateBase<InstallerStage> state, object data, CancellationToken cancellationToken)
		{
			// Each wait runs on the pool, so all three requests are pending at the same time.
			Task waitForRepairTask = Task.Run(() => _requests.WaitForRepairRequestedAsync(cancellationToken), cancellationToken);
			Task waitForModifyTask = Task.Run(() => _requests.WaitForModifyRequestedAsync(cancellationToken), cancellationToken);
			Task waitForUninstallTask = Task.Run(() => _requests.WaitForUninstallRequestedAsync(cancellationToken), cancellationToken);
			Task cancelledTask = TaskServices.ToCancelledTask(cancellationToken);
			// The first task to finish wins, and the losing waits are left running.
			Task completedTask = await Task.WhenAny(waitForUninstallTask, waitForRepairTask, waitForModifyTask, cancelledTask).ConfigureAwait(continueOnCapturedContext: false);
			// Awaiting the winner again throws if it ended faulted or cancelled, so no plan is
			// made in that case.
			await completedTask.ConfigureAwait(continueOnCapturedContext: false);
			// Uninstall is the default, so it is kept when the uninstall wait wins. For example, a
			// finished waitForModifyTask gives Modify instead.
			PlanAction launchAction = PlanAction.Uninstall;
			if (completedTask == waitForRepairTask)
			{
				launchAction = PlanAction.Repair;
			}
			else if (completedTask == waitForModifyTask)
			{
				launchAction = PlanAction.Modify;
			}
			await TaskServices.WaitForEventAsync<PlanCompleteEventArgs>(delegate
			{
				_planControl.Plan(launchAction);
				return Task.CompletedTask;
			}, delegate(EventHandler<PlanCompleteEventArgs> handler)
			{
				_bootstrapper.PlanComplete += handler;
			}, delegate(EventHandler<PlanCompleteEventArgs> handler)
			{
				_bootstrapper.PlanComplete -= handler;
			}, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
			// The chosen action travels as the transition data, for example Repair after a repair
			// request.
			state.RequestTransitionTo(InstallerStage.Processing, launchAction);
		}
	}
}
