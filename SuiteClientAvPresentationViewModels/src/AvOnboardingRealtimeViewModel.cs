/*
 * Lets the user acknowledge the real-time onboarding step. GotItCommand hands a new
 * OnboardingData, with no values set, to the workflow data acceptor given to the constructor.
 */
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Suite.Client.Presentation.Workflows.Main.Onboarding;

namespace Suite.Client.Av.Presentation.ViewModels
{
	internal sealed class AvOnboardingRealtimeViewModel : ViewModel, IAvOnboardingRealtimeViewModel
	{
		private readonly IWorkflowDataAcceptor _workflowDataAcceptor;

		private readonly IPresentationCommand _gotItCommand;

		public AvOnboardingRealtimeViewModel(IWorkflowDataAcceptor workflowDataAcceptor)
		{
			Check.NotNull(workflowDataAcceptor, "workflowDataAcceptor");
			_workflowDataAcceptor = workflowDataAcceptor;
			_gotItCommand = new AsyncCommand(async delegate ()
			{
				// ConfigureAwait(false) lets the rest of the method run off the captured context.
				// Nothing after the await uses that context.
				await _workflowDataAcceptor.SubmitAsync(new OnboardingData()).ConfigureAwait(continueOnCapturedContext: false);
			});
		}

		public IPresentationCommand GotItCommand => _gotItCommand;
	}
}
