/*
 * Drives the privacy-policy consent step of onboarding. The constructor builds four commands that
 * the view binds to through read-only properties. Two of them open policy pages in the browser,
 * and one minimizes the main window. The fourth records the user's consent and then hands a
 * PrivacyPolicyData to the workflow acceptor.
 */
using Suite.Client.Localization;
using Suite.Client.Presentation.ViewModels.Header;
using Suite.Common.Browser;
using Foundation.Composition.Annotations;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Foundation.Sdk.Presentation.Window;
using Suite.Client.PrivacyPolicy;
using Suite.Client.Presentation.Workflows.Main.Onboarding;
using System;
using Suite.Client.Presentation.Workflows;

namespace Suite.Client.Presentation.ViewModels;

internal sealed class PrivacyPolicyViewModel : ViewModel, IPrivacyPolicyViewModel
{
    #region Fields

    /// <summary>
    /// Receives the step's result; the confirm action is the only place here that submits to it.
    /// </summary>
    private readonly IWorkflowDataAcceptor _workflowDataAcceptor;
    private readonly IPrivacypolicyPresenterService _privacypolicyPresenterService;
    private readonly IMainWindowControls _mainWindowControls;
    private readonly IBrowserService _browserService;
    
    private readonly IPresentationCommand _termsOfServiceCommand;
    private readonly IPresentationCommand _privacyPolicyCommand;
    private readonly IPresentationCommand _confirmAndAcceptCommand;
    private readonly IPresentationCommand _closeCommand;
    
    #endregion

    #region Constructor

    public PrivacyPolicyViewModel(
        IWorkflowDataAcceptor workflowDataAcceptor,
        IPrivacypolicyPresenterService privacypolicyPresenterService,
        IMainWindowControls mainWindowControls,
        IBrowserService browserService
    )
    {
        _workflowDataAcceptor = workflowDataAcceptor;
        _privacypolicyPresenterService = privacypolicyPresenterService;
        _mainWindowControls = mainWindowControls;
        _browserService = browserService;
        
        // Each command is created once, so a bound view keeps seeing the same instance for the
        // whole life of the view model.
        _termsOfServiceCommand = new DelegateCommand(TermsOfServiceCommandAction);
        _privacyPolicyCommand = new DelegateCommand(PrivacyPolicyCommandAction);
        _confirmAndAcceptCommand = new DelegateCommand(ConfirmAndAcceptCommandAction);
        _closeCommand = new DelegateCommand(CloseCommandAction);
    }

    #endregion

    #region Properties

    public IPresentationCommand TermsOfServiceCommand => _termsOfServiceCommand;
    public IPresentationCommand PrivacyPolicyCommand => _privacyPolicyCommand;
    public IPresentationCommand ConfirmAndAcceptCommand => _confirmAndAcceptCommand;
    public IPresentationCommand CloseCommand => _closeCommand;
    
    /// <summary>
    /// No code in this class assigns Header, so it stays null unless something outside the class
    /// sets it.
    /// </summary>
    [Child]
    [Externally]
    public IHeaderViewModel Header { get; private set; }

    #endregion
    
    #region Members

    protected override void OnInitialize()
    {
    }

    /// <summary>
    /// The close command minimizes the main window rather than closing it, so the consent step
    /// stays open and nothing is submitted.
    /// </summary>
    private void CloseCommandAction()
    {
        _mainWindowControls.Minimize();
    }
    
    private async void ConfirmAndAcceptCommandAction()
    {
        // Consent is saved before the submit, so it is already stored by the time the workflow
        // receives the PrivacyPolicyData.
        _privacypolicyPresenterService.SaveUserConsent();
        await _workflowDataAcceptor.SubmitAsync(new PrivacyPolicyData());
    }

    private void PrivacyPolicyCommandAction()
    {
        // Each click builds a new Uri and passes it to the browser service, which opens the page
        // outside the application.
        _browserService.OpenUrl(new Uri("https://privacy.windscribe.com/"));
    }

    private void TermsOfServiceCommandAction()
    {
        _browserService.OpenUrl(new Uri("https://windscribe.com/tos"));
    }
    
    #endregion
}
