/*
 * Waits for an install request, then plans PlanAction.Install. It then waits for the
 * bootstrapper's PlanComplete event and only afterwards requests the Processing stage, passing no
 * data. Each wait receives the same cancellation token.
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
	internal class StartupNotPresentInstallerStateRunner : IStartupNotPresentInstallerStateRunner
	{
		private readonly IPlanControl _planControl;

		private readonly BootstrapperApplication _bootstrapper;

		private readonly IInstallSequenceRequests _requests;

		public StartupNotPresentInstallerStateRunner(IPlanControl planControl, BootstrapperApplication bootstrapper, IInstallSequenceRequests requests)
		{
			_planControl = Check.NotNull(planControl, "planControl");
			_bootstrapper = Check.NotNull(bootstrapper, "bootstrapper");
			_requests = Check.NotNull(requests, "requests");
		}

		public async Task RunAsync(IStateBase<InstallerStage> state, object data, CancellationToken cancellationToken)
		{
			await _requests.WaitForInstallRequestedAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
			// The first delegate starts planning. The other two add and remove the PlanComplete
			// handler used for this wait.
			await TaskServices.WaitForEventAsync<PlanCompleteEventArgs>(delegate
			{
				_planControl.Plan(PlanAction.Install);
				return Task.CompletedTask;
			}, delegate(EventHandler<PlanCompleteEventArgs> handler)
			{
				_bootstrapper.PlanComplete += handler;
			}, delegate(EventHandler<PlanCompleteEventArgs> handler)
			{
				_bootstrapper.PlanComplete -= handler;
			}, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
			// No data is passed here, whereas the present-product runner passes its chosen action
			// as data.
			state.RequestTransitionTo(InstallerStage.Processing);
		}
	}
}
