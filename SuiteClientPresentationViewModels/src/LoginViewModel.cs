/*
 * Backs a login form: it holds the email and a SecureString password, validates both, and sends
 * them to the workflow as LoginData when the user signs in. Forgot-password sends only the email
 * to the workflow as ForgotPasswordData, and create-account opens an external URL in the browser.
 * The sign-in command is enabled only when the email and password are non-empty and the model is
 * valid. Subscriptions ask the command to re-check this whenever validity, email or password
 * change. Validation rules are registered in OnInitialize, and the password is disposed in
 * OnCleanup.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Security;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common.Extensions;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Foundation.Sdk.Presentation.ViewModels.Validation;
using Suite.Client.Account;
using Suite.Client.Presentation.Workflows.Main.ForgotPassword;
using Suite.Client.Presentation.Workflows.Main.Login;
using Suite.Common.Browser;
using AuraResources = Suite.Client.Localization.Properties.Aura.Resources;

namespace Suite.Client.Presentation.ViewModels
{
  internal sealed class LoginViewModel : ValidationViewModel, ILoginViewModel
  {
    private readonly IWorkflowDataAcceptor _workflowDataAcceptor;
    private readonly AsyncCommand _signInCommand;
    private readonly IEmailValidationService _emailValidation;

    private string _email;
    /// <summary>
    /// Owned by this view model: it is disposed when replaced through Password and again in
    /// OnCleanup.
    /// </summary>
    private SecureString _password;

    public LoginViewModel(
      IWorkflowDataAcceptor workflowDataAcceptor,
      LoginData loginData,
      IExternalUrlsSource externalUrlsSource,
      IBrowserService browserService,
      IEmailValidationService emailValidation)
    {
      Check.NotNull(loginData, nameof(loginData));
      Check.NotNull(externalUrlsSource, nameof(externalUrlsSource));
      Check.NotNull(browserService, nameof(browserService));
      Check.NotNull(workflowDataAcceptor, nameof(workflowDataAcceptor));
      Check.NotNull(emailValidation, nameof(emailValidation));

      _email = loginData.Email;
      _password = new SecureString();

      _workflowDataAcceptor = workflowDataAcceptor;
      _emailValidation = emailValidation;
      // The enabled state is re-queried only when the subscriptions in ProvideSubscriptions call
      // NotifyCanExecuteChanged.
      _signInCommand = new AsyncCommand(SignInAsync, () => CanSignIn);
      ForgotPasswordCommand = new AsyncCommand(ForgotPasswordAsync);
      CreateAccountCommand = new DelegateCommand(() => browserService.OpenUrl(externalUrlsSource.GetCreateAccountUrl()));
    }

    public string Email
    {
      get => _email;
      set => SetProperty(ref _email, value);
    }

    public SecureString Password
    {
      get => _password;
      set
      {
        // The old instance must be captured before SetProperty overwrites the field, or it could
        // not be disposed afterwards.
        var sourcePassword = _password;

        // The old value is disposed only when SetProperty reports a change, so assigning the same
        // instance again does not dispose the live password.
        if (SetProperty(ref _password, value))
        {
          sourcePassword.Dispose();
        }
      }
    }

    public IAsyncPresentationCommand SignInCommand => _signInCommand;

    public IPresentationCommand ForgotPasswordCommand { get; }

    public IPresentationCommand CreateAccountCommand { get; }

    protected override void OnInitialize()
    {
      RegisterValidationRule(() => Email, ValidateRequiredString);
      RegisterValidationRule(() => Password, ValidateRequiredSecureString);
      base.OnInitialize();
    }

    protected override void OnCleanup()
    {
      _password.Dispose();
      base.OnCleanup();
    }

    protected override IEnumerable<IDisposable> ProvideSubscriptions()
    {
      // Without these three bindings the sign-in button would keep a stale enabled state after
      // edits.
      yield return this.Bind(x => x.IsValid, _signInCommand.NotifyCanExecuteChanged);
      yield return this.Bind(x => x.Email, _signInCommand.NotifyCanExecuteChanged);
      yield return this.Bind(x => x.Password, _signInCommand.NotifyCanExecuteChanged);
    }

    private async Task SignInAsync()
    {
      // Runs the rules before submitting so any validation messages appear.
      Validate();

      var credentials = new LoginData(Email, Password.CopyAsReadOnly());
      await _workflowDataAcceptor
        .SubmitAsync(credentials)
        .ConfigureAwait(false);
    }

    private async Task ForgotPasswordAsync()
    {
      var forgotModel = new ForgotPasswordData(Email);
      await _workflowDataAcceptor
        .SubmitAsync(forgotModel)
        .ConfigureAwait(false);
    }

    private bool CanSignIn
    {
      get
      {
        // Reading Length on a disposed SecureString throws, for example after OnCleanup; that case
        // counts as unable to sign in.
        try
        {
          return !string.IsNullOrEmpty(Email) && Password.Length > 0 && IsValid;
        }
        catch (ObjectDisposedException)
        {
          return false;
        }
      }
    }

    private ValidationResult ValidateRequiredSecureString(SecureString value)
    {
      if (value is null || value.Length == 0)
        return new ValidationResult(AuraResources.Login_PasswordFieldValidation_Empty);

      return ValidationResult.Valid;
    }

    /// <summary>
    /// An empty value gets the empty-field message and never reaches the format check; for example,
    /// "" yields the empty-field error, while "abc" yields the invalid-format error if the service
    /// rejects it.
    /// </summary>
    private ValidationResult ValidateRequiredString(string value)
    {
      if (string.IsNullOrEmpty(value)) return new ValidationResult(AuraResources.Login_EmailFieldValidation_Empty);
      if (!_emailValidation.IsValidEmail(value)) return new ValidationResult(AuraResources.Login_EmailFieldValidation_InvalidFormat);

      return ValidationResult.Valid;
    }
  }
}
