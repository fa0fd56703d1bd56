/*
 * Shows whether the user's identity is activated and routes the single button to match. On
 * initialization it loads the status from the identity service without awaiting it. It then sets
 * the button and subtitle texts from localized resources and records the result in the service's
 * State, keeping IsBusy true while the request runs. The activate command reads that shared State.
 * An active identity opens the service's identity link as a process, and an identity still to
 * activate submits the view model to the workflow acceptor. The State value on the service is what
 * ties the loading step to the button's behavior.
 */
using System.Diagnostics;
using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Suite.Client.Account;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Suite.Client.Presentation.Workflows;
using Suite.Client.Localization.Properties.Aura;

namespace Suite.Client.Presentation.ViewModels
{
#pragma warning disable 1591

    public class IdentityViewModel : ViewModel, IIdentityViewModel
    {
        private readonly IIdentityService _identityService;
        private readonly IWorkflowDataAcceptor _workflowDataAcceptor;
        private string _identityButtonText;
        private string _identitySubtitleText;
        private bool _isBusy;

        public IdentityViewModel(IIdentityService identityService, IWorkflowDataAcceptor workflowDataAcceptor)
        {
            _identityButtonText = string.Empty;
            _identitySubtitleText = string.Empty;
            _identityService = Check.NotNull(identityService, nameof(identityService));
            _workflowDataAcceptor = Check.NotNull(workflowDataAcceptor, nameof(workflowDataAcceptor));
            ActivateCommand = new DelegateCommand(ActivateCommandExecute);
        }

        public IPresentationCommand ActivateCommand { get; }

        public string IdentityButtonText
        {
            get => _identityButtonText;
            private set => SetProperty(ref _identityButtonText, value);
        }

        public string IdentitySubtitleText
        {
            get => _identitySubtitleText;
            private set => SetProperty(ref _identitySubtitleText, value);
        }

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        protected override void OnInitialize()
        {
            // LoadIdentityStatus is async void, so base initialization continues before the status
            // arrives, and the texts stay empty until it does.
            LoadIdentityStatus();
            base.OnInitialize();
        }

        private async void LoadIdentityStatus()
        {
            try
            {
                IsBusy = true;
                // There is no catch here. A failed status call still clears IsBusy in the finally
                // block but leaves the texts and State unchanged.
                var status = await _identityService.IdentityStatus();
                if (status.IsActivated)
                {
                    IdentityButtonText = Resources.UCIdentity_Button_Active_Text;
                    IdentitySubtitleText = Resources.UCIdentity_Active_SubTitle;
                    // Only the activated branch passes status.Link to the service; the inactive
                    // branch stores no link.
                    _identityService.SetIdentityUrl(status.Link);
                    _identityService.State = Common.Account.IdentityState.Active;
                }
                else
                {
                    IdentityButtonText = Resources.UCIdentity_Button_Text;
                    IdentitySubtitleText = Resources.UCIdentity_SubTitle;
                    _identityService.State = Common.Account.IdentityState.Activate;
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async void ActivateCommandExecute()
        {
            // A State other than Active or Activate matches no case, so the click does nothing.
            switch (_identityService.State)
            {
                case Common.Account.IdentityState.Active:
                    Process.Start(_identityService.IdentityLink);
                    break;
                case Common.Account.IdentityState.Activate:
                    await _workflowDataAcceptor.SubmitAsync(WorkflowData.From(this)).ConfigureAwait(false);
                    break;
            }
        }
    }

#pragma warning restore 1591
}
