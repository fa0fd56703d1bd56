/*
 * Drives a forgot-password screen by holding an email address, validating it and sending a
 * password reset request for it. The email starts from the workflow data passed in, and a
 * validation rule registered at initialization feeds IsValid. Subscriptions re-check whether the
 * send command can run whenever IsValid or Email changes. Sending records a tracking event and
 * calls the activation service on a pool task. On failure it shows a toast, logs and records an
 * error event; on success it submits ResetLinkData to the workflow acceptor, while Back submits
 * data built from this view model.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Foundation.Sdk.Presentation.ViewModels.Tracking;
using Foundation.Sdk.Presentation.ViewModels.Validation;
using Foundation.Tracking;
using Microsoft.Extensions.Logging;
using Suite.Client.Account;
using Suite.Client.Localization.Properties.Aura;
using Suite.Client.Presentation.Workflows;
using Suite.Client.Presentation.Workflows.Main.ForgotPassword;
using Suite.Client.Tracking;
using Suite.Common.Account;
using Suite.Client.Presentation.ViewModels.Toasts;

namespace Suite.Client.Presentation.ViewModels
{
    internal sealed class ForgotPasswordViewModel : ValidationViewModel, IForgotPasswordViewModel
    {
        private readonly IWorkflowDataAcceptor _workflowDataAcceptor;
        private readonly AsyncCommand _sendResetLinkCommand;
        private readonly IEmailValidationService _emailValidationService;
        private readonly IActivationService _activationService;
        private readonly IMessageToastService _messageToastService;
        private readonly IMetaEventTracker _eventTracker;
        private readonly ILogger _logger;
        private string _email;
        private readonly IPresentationCommand _backCommand;

        public ForgotPasswordViewModel(
            ForgotPasswordData loginData,
            IWorkflowDataAcceptor workflowDataAcceptor,
            IEmailValidationService emailValidationService,
            IActivationService activationService,
            IMetaEventTracker eventTracker,
            ILogger<ForgotPasswordViewModel> logger,
            IMessageToastService messageToastService)
        {
            Check.NotNull(loginData, nameof(loginData));
            Check.NotNull(workflowDataAcceptor, nameof(workflowDataAcceptor));
            Check.NotNull(emailValidationService, nameof(emailValidationService));
            Check.NotNull(activationService, nameof(activationService));
            Check.NotNull(eventTracker, nameof(eventTracker));
            Check.NotNull(logger, nameof(logger));

            // Assigned to the backing field rather than through the Email setter, so the prefilled
            // value is in place before any bindings exist.
            _email = loginData.Email;
            _workflowDataAcceptor = workflowDataAcceptor;
            _emailValidationService = emailValidationService;
            _activationService = activationService;
            _eventTracker = eventTracker;
            _logger = logger;
            _messageToastService = messageToastService;
            // CanSendResetLink is the can-execute predicate, re-queried through the bindings in
            // ProvideSubscriptions.
            _sendResetLinkCommand = new AsyncCommand(SendResetLinkAction, CanSendResetLink);
            _backCommand = new AsyncCommand(BackAction);
        }

        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        public IPresentationCommand SendResetLinkCommand => _sendResetLinkCommand;

        public IPresentationCommand BackCommand => _backCommand;

        protected override void OnInitialize()
        {
            // Ties Email to EmailFieldValidation so that its result contributes to IsValid.
            RegisterValidationRule(() => Email, EmailFieldValidation);

            base.OnInitialize();
        }

        private bool CanSendResetLink()
        {
            try
            {
                // An empty Email disables the command whatever IsValid reports.
                return !string.IsNullOrEmpty(Email) && IsValid;
            }
            catch (ObjectDisposedException)
            {
                //Due to window re-initialize, during this time validationViewModel has been disposed while the CanSendResetLink is executing
                return false;
            }
        }

        /// <summary>
        /// Each binding is a disposable subscription: a change to IsValid or Email makes the
        /// command re-query CanSendResetLink, so its enabled state follows the field.
        /// </summary>
        protected override IEnumerable<IDisposable> ProvideSubscriptions()
        {
            yield return this
                .Bind(x => x.IsValid, _sendResetLinkCommand.NotifyCanExecuteChanged);

            yield return this
                .Bind(x => x.Email, _sendResetLinkCommand.NotifyCanExecuteChanged);
        }

        private ValidationResult EmailFieldValidation(string value)
        {
            // Empty input gets the empty-field message and never reaches the format check, e.g. ""
            // gives the empty message, while "abc" gives the format message if the service rejects
            // it.
            if (string.IsNullOrEmpty(value))
            {
                return new ValidationResult(Resources.Login_EmailFieldValidation_Empty);
            }

            if (!_emailValidationService.IsValidEmail(value))
            {
                return new ValidationResult(Resources.Login_EmailFieldValidation_InvalidFormat);
            }

            return ValidationResult.Valid;
        }

        public async Task SendResetLinkAction()
        {
            // Refreshes the validation state, and the method continues to the request whatever the
            // outcome.
            Validate();

            var signInEvent = new SignInEvent()
            {
                Action = "Send password reset link",
                AuthMethod = "Email&Password",
                Notes = "FPwd"
            };
            // Recorded before the request, so every attempt is tracked whether it succeeds or not.
            _eventTracker.Track(signInEvent);

            // Task.Run moves the service call off the calling thread. ConfigureAwait(false) lets
            // the rest of the method, including the toast and the submit, continue on a pool
            // thread.
            var result = await Task.Run(SendResetLinkRequest).ConfigureAwait(false);

            // The failure path shows a toast, logs the service message and records an error event
            // carrying the same message. It returns without submitting anything to the workflow.
            if (!result.IsSuccess)
            {
                _messageToastService.Show(Resources.ForgotPasswordViewModel_SendPasswordResetTokenError, true, TrackingKeys.LoginButton);

                _logger.LogTrace("Send Password Reset Link result failed with message {message}",
                    result.ErrorMessage);

                var errorSignInEvent = new SignInEvent()
                {
                    Action = "Unsuccessful password reset",
                    AuthMethod = "Email&Password",
                    Notes = "White",
                    ErrorDescription = result.ErrorMessage
                };
                _eventTracker.Track(errorSignInEvent);

                return;
            }

            // On success the entered email goes to the workflow acceptor wrapped as ResetLinkData.
            var resetLinkData = new ResetLinkData(Email);
            await _workflowDataAcceptor.SubmitAsync(resetLinkData).ConfigureAwait(false);
        }

        private async Task BackAction()
        {
            // Submits a different data type than the success path does, built from this view
            // model.
            await _workflowDataAcceptor.SubmitAsync(WorkflowData.From(this)).ConfigureAwait(false);
        }

        private Task<ActivationResult> SendResetLinkRequest()
        {
            // Reads the backing field and passes null as the second argument.
            return _activationService.ActivateAccount(_email, null);
        }
    }
}
