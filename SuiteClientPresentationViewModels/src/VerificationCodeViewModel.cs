/*
 * Drives a verification-code step of a sign-in workflow, starting from the email held in the
 * reset-link data. When that data marks a deep-link verification, initialization first tries to
 * activate the account without a code and tracks a failure, then shows a notification and
 * subscribes to login codes from the deep-link service. Incoming codes are forwarded to
 * OnCodeUpdated listeners, and a submitted code goes back to the workflow as VerificationData.
 * Resend repeats the code-less activation, and Back hands the view model itself to the workflow.
 * The subscription made in OnInitialize is removed in OnCleanup.
 */
using System;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Foundation.Sdk.Presentation.ViewModels.Tracking;
using Foundation.Tracking;
using Microsoft.Extensions.Logging;
using Suite.Client.Account;
using Suite.Client.Localization.Properties.Aura;
using Suite.Client.Presentation.DeepLink;
using Suite.Client.Presentation.ViewModels.Toasts;
using Suite.Client.Presentation.Workflows;
using Suite.Client.Presentation.Workflows.Main.ForgotPassword;
using Suite.Client.Presentation.Workflows.Main.Verification;
using Suite.Client.Tracking;

namespace Suite.Client.Presentation.ViewModels
{
	internal sealed class VerificationCodeViewModel : ViewModel, IVerificationCodeViewModel
	{
		private readonly IWorkflowDataAcceptor _workflowDataAcceptor;
		private readonly ResetLinkData _resetLinkData;
		private readonly IActivationService _activationService;
		private readonly IMessageToastService _messageToastService;
		private readonly IMetaEventTracker _eventTracker;
		private readonly ILogger _logger;
		private readonly IDeepLinkHandlerService _deepLinkHandlerService;
		private string _email;
		private readonly IPresentationCommand _resendLinkCommand;
		private readonly IPresentationCommand _backCommand;

		public VerificationCodeViewModel(IWorkflowDataAcceptor workflowDataAcceptor, ResetLinkData resetLinkData,
			IActivationService activationService, IMessageToastService messageToastService, IMetaEventTracker eventTracker,
			ILogger<VerificationCodeViewModel> logger, IDeepLinkHandlerService deepLinkHandlerService)
		{
			Check.NotNull(workflowDataAcceptor, nameof(workflowDataAcceptor));
			Check.NotNull(resetLinkData, nameof(resetLinkData));
			Check.NotNull(activationService, nameof(activationService));
			Check.NotNull(messageToastService, nameof(messageToastService));
			Check.NotNull(eventTracker, nameof(eventTracker));
			Check.NotNull(logger, nameof(logger));
			Check.NotNull(deepLinkHandlerService, nameof(deepLinkHandlerService));
			_email = resetLinkData.Email;
			_workflowDataAcceptor = workflowDataAcceptor;
			_resetLinkData = resetLinkData;
			_activationService = activationService;
			_messageToastService = messageToastService;
			_eventTracker = eventTracker;
			_logger = logger;
			_deepLinkHandlerService = deepLinkHandlerService;
			_backCommand = new AsyncCommand(BackAction);
			_resendLinkCommand = new AsyncCommand(ResendLinkAction);
		}

		public event EventHandler<ValueEventArgs<string>>? OnCodeUpdated;

		/// <summary>
		/// Starts as the reset-link email; the setter raises a change notification through
		/// SetProperty, and later submissions and activations use the current value.
		/// </summary>
		public string Email
		{
			get => _email;
			set => SetProperty(ref _email, value);
		}

		public IPresentationCommand ResendLinkCommand => _resendLinkCommand;

		public IPresentationCommand BackCommand => _backCommand;

		public async Task HandleVerificationCodeAsync(string code)
		{
			// Uses the current Email, not the reset-link email, and carries the deep-link flag
			// from the reset data so the workflow receives both.
			var workflowData = new VerificationData(Email, code, isDeepLinkVerification: _resetLinkData.IsDeepLinkVerification);
			await _workflowDataAcceptor.SubmitAsync(workflowData).ConfigureAwait(false);
		}

		protected override async void OnInitialize()
		{
			base.OnInitialize();
			// Only the deep-link path tracks an attempt and runs the code-less activation; a
			// failure is logged at trace level and tracked with its error message, while success
			// tracks nothing.
			if (_resetLinkData.IsDeepLinkVerification)
			{
				SignInEvent trackingEvent = new SignInEvent()
				{
					Action = "automatic_one_time_code_email_attempt",
					AuthMethod = "email",
					Notes = "auto_email_popup"
				};
				_eventTracker.Track(trackingEvent);

				var result = await Task.Run(ActivateWithCachedCode).ConfigureAwait(false);
				if (!result.IsSuccess)
				{
					_logger.LogTrace("Failed to activate account with cached code. Reason: {ErrorReason}", result.ErrorMessage);
					SignInEvent resultEvent = new SignInEvent()
					{
						Action = "automatic_one_time_code_email_result",
						AuthMethod = "email",
						Notes = "auto_email_popup",
						ErrorDescription = result.ErrorMessage
					};
					_eventTracker.Track(resultEvent);
				}
			}

			// Because of the await above, on the deep-link path the toast and the subscription
			// only happen after the activation call has finished.
			_messageToastService.Show(Resources.VerificationCode_Notification, false, TrackingKeys.VerifyCode, false);

			_deepLinkHandlerService.OnLoginCodeActivation += UpdateVerificationCode;
		}

		protected override void OnCleanup()
		{
			base.OnCleanup();

			// Detaches the handler added in OnInitialize so later login codes are no longer
			// forwarded to this view model.
			_deepLinkHandlerService.OnLoginCodeActivation -= UpdateVerificationCode;
		}

		public async Task ResendLinkAction()
		{
			// Deep-link verification is tracked as "email" and any other case as "magic_link"; the
			// same value goes on both the attempt and result events.
			string authMethod = _resetLinkData.IsDeepLinkVerification ? "email" : "magic_link";
			SignInEvent trackingEvent = new SignInEvent()
			{
				Action = "resend_one_time_code_email_attempt",
				AuthMethod = authMethod,
				Notes = "resend_code_popup"
			};
			_eventTracker.Track(trackingEvent);

			// Success shows the resend toast; failure is logged and tracked with the error
			// message, and no toast appears.
			var result = await Task.Run(ActivateWithCachedCodeAsync).ConfigureAwait(false);
			if (!result.IsSuccess)
			{
				_logger.LogTrace("Failed to activate account with cached code. Reason: {ErrorReason}", result.ErrorMessage);
				SignInEvent resultEvent = new SignInEvent()
				{
					Action = "resend_one_time_code_email_result",
					AuthMethod = authMethod,
					Notes = "resend_code_popup",
					ErrorDescription = result.ErrorMessage
				};
				_eventTracker.Track(resultEvent);
			}
			else
			{
				_messageToastService.Show(Resources.VerificationCode_ResendNotification, false, TrackingKeys.VerifyCode, false);
			}
		}

		private async Task BackAction()
		{
			// The workflow receives this view model wrapped by WorkflowData.From rather than any
			// verification data.
			await _workflowDataAcceptor.SubmitAsync(WorkflowData.From(this)).ConfigureAwait(false);
		}

		public void UpdateVerificationCode(string code)
		{
			// Raised by the deep-link service's login-code event; with no subscribers, the code is
			// dropped.
			OnCodeUpdated?.Invoke(this, ValueEventArgs.Create(code));
		}

		private Task<Suite.Common.Account.ActivationResult> ActivateWithCachedCode()
		{
			// Passes the current Email with a null code.
			return _activationService.ActivateAccount(Email, null);
		}

		private Task<Suite.Common.Account.ActivationResult> ActivateWithCachedCodeAsync()
		{
			return _activationService.ActivateAccount(Email, null);
		}
	}
}
