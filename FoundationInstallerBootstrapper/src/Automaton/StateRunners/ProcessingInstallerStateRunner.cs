/*
 * Starts the engine's apply step and turns the ApplyComplete event into an awaitable task that
 * cancellation can end early. A status of zero requests a move to Finished. Any other status is
 * reported as an installer error, with the Win32 message for that code, on a pool thread. In that
 * case no transition is requested here.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Installer.Bootstrapper.Automaton.Base;
using Foundation.Installer.Bootstrapper;
using Foundation.Installer.Bootstrapper.Automaton;
using Foundation.Installer.Bootstrapper.Automaton.Base;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Foundation.Installer.Bootstrapper.Automaton.StateRunners
{
	[UsedImplicitly]
	internal class ProcessingInstallerStateRunner : IProcessingInstallerStateRunner
	{
		private readonly Engine _engine;

		private readonly BootstrapperApplication _bootstrapper;

		private readonly IErrorControls _errorControls;

		public ProcessingInstallerStateRunner(Engine engine, BootstrapperApplication bootstrapper, IErrorControls errorControls)
		{
			_engine = Check.NotNull(engine, "engine");
			_bootstrapper = Check.NotNull(bootstrapper, "bootstrapper");
			_errorControls = Check.NotNull(errorControls, "errorControls");
		}

		public async Task RunAsync(IStateBase<InstallerStage> state, object data, CancellationToken cancellationToken)
		{
			TaskCompletionSource<int> tcs = new TaskCompletionSource<int>();
			using (cancellationToken.Register(delegate
			{
				// Cancelling the token marks the task cancelled, so the await below throws and
				// neither branch runs.
				tcs.TrySetCanceled();
			}))
			{
				_bootstrapper.ApplyComplete += delegate(object sender, ApplyCompleteEventArgs e)
				{
					tcs.TrySetResult(((ResultStatusEventArgs)e).Status);
				};
				_engine.Apply(IntPtr.Zero);
				// The status comes from the ApplyComplete arguments read as ResultStatusEventArgs.
				int status = await tcs.Task.ConfigureAwait(continueOnCapturedContext: false);
				if (status != 0)
				{
					// This is not awaited, so RunAsync completes without waiting for the error
					// report.
					Task.Run(delegate
					{
						_errorControls.ReportInstallerError(status, new Win32Exception(status).Message);
					}, cancellationToken);
				}
				else
				{
					state.RequestTransitionTo(InstallerStage.Finished);
				}
			}
		}
	}
}
