/*
 * Holds the state and wiring of the identity activation view. That covers the four services it
 * depends on, the first and last name the user types, and the Submit and Back commands whose
 * handlers sit in the other part of this partial class. Both names start as empty strings, so
 * until the user types, the submit check sees empty text rather than null.
 */
using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Suite.Client.Account;
using Suite.Client.Presentation.ViewModels.Toasts;

namespace Suite.Client.Presentation.ViewModels
{
#pragma warning disable 1591
    public partial class IdentityActivationViewModel : ViewModel, IIdentityActivationViewModel
    {
        private readonly IIdentityService _identityService;
        private readonly IEliteStatusService _eliteStatusService;
        private readonly IMessageToastService _messageToastService;
        private readonly IWorkflowDataAcceptor _workflowDataAcceptor;

        private string _firstName;
        private string _lastName;

        public IdentityActivationViewModel(IIdentityService identityService, IEliteStatusService eliteStatusService, IMessageToastService messageToastService, IWorkflowDataAcceptor workflowDataAcceptor)
        {
            // With these starting values, an untouched form fails the first-name check in
            // CanSubmit.
            _firstName = string.Empty;
            _lastName = string.Empty;

            _identityService = Check.NotNull(identityService, nameof(identityService));
            _eliteStatusService = Check.NotNull(eliteStatusService, nameof(eliteStatusService));
            _messageToastService = Check.NotNull(messageToastService, nameof(messageToastService));
            _workflowDataAcceptor = Check.NotNull(workflowDataAcceptor, nameof(workflowDataAcceptor));

            // Submit wraps a Task-returning handler in an async command. Back uses a plain
            // delegate command because its handler returns void.
            SubmitCommand = new AsyncCommand(SubmitCommandExecute);
            BackCommand = new DelegateCommand(BackCommandExecute);
        }

        /// <summary>
        /// Read by CanSubmit and passed to IdentityEnroll as the first name.
        /// </summary>
        public string FirstName
        {
            get => _firstName;
            set => SetProperty(ref _firstName, value);
        }

        public string LastName
        {
            get => _lastName;
            set => SetProperty(ref _lastName, value);
        }

        public IAsyncPresentationCommand SubmitCommand { get; }
        public IPresentationCommand BackCommand { get; }
    }
#pragma warning restore 1591
}
