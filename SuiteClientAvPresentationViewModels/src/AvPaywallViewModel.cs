/*
 * Hosts paywall content as a child view model and adds a back command. When executed, the back
 * command submits workflow data built from this view model to the workflow acceptor, which is how
 * the paywall hands control back to the surrounding workflow.
 */
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Suite.Client.Presentation.ViewModels;
using Suite.Client.Presentation.Workflows;

namespace Suite.Client.Av.Presentation.ViewModels
{
    internal sealed class AvPaywallViewModel
        : ViewModel,
            IAvPaywallViewModel
    {
        private readonly IWorkflowDataAcceptor _workflowDataAcceptor;

        private readonly IPresentationCommand _backCommand;
        private readonly IPaywallContentViewModel _contentViewModel;

        public AvPaywallViewModel(
            IPaywallContentViewModel contentViewModel,
            IWorkflowDataAcceptor workflowDataAcceptor
        )
        {
            Check.NotNull(contentViewModel, nameof(contentViewModel));
            Check.NotNull(workflowDataAcceptor, nameof(workflowDataAcceptor));

            _workflowDataAcceptor = workflowDataAcceptor;
            _contentViewModel = contentViewModel;
        
            // Only the back command is created here; the content view model is just held and
            // exposed, not driven by this class.
            _backCommand = new AsyncCommand(NavigateBackAsync);
        }

        public IPresentationCommand BackCommand => _backCommand;

        [Child]
        public IPaywallContentViewModel Content => _contentViewModel;

        private async Task NavigateBackAsync()
        {
            // Unlike the onboarding step, the submitted data comes from WorkflowData.From(this)
            // rather than from a newly created data object.
            await _workflowDataAcceptor.SubmitAsync(WorkflowData.From(this)).ConfigureAwait(false);
        }
    }
}
