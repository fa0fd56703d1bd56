/*
 * Confirms an email with a code and reports the result. AcceptAsync stores the deep-link flag in a
 * field, attaches HandleAuthStateChanged, and awaits ConfirmEmailAsync. When the state change
 * arrives, the handler detaches itself, reads that field, and tracks a ConfirmEmail event. It also
 * shows a toast when the user is not authorized.
 */
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Foundation.Tracking;
using Suite.Client.Account;
using Suite.Client.Presentation.ViewModels.Toasts;
using Suite.Client.Presentation.ViewModels.Tracking;
using Suite.Client.Tracking;
using Suite.Common.Account;
using System;
using System.Threading.Tasks;
using static Suite.Client.Localization.Properties.Aura.Resources;

namespace Suite.Client.Presentation.Workflows.Main.Verification;

internal sealed class VerificationDataAcceptor : IWorkflowDataAcceptor<VerificationData>
{
	private readonly IAuthControlService _authControlService;
	private readonly IMessageToastService _messageToastService;
	private readonly IMetaEventTracker _eventTracker;

	/// <summary>
	/// Set by AcceptAsync and read by the handler to choose the tracked AuthMethod.
	/// </summary>
	private bool _isVerifyAndRedirectRequest = false;

	public VerificationDataAcceptor(IAuthControlService authControlService, IMessageToastService messageToastService, IMetaEventTracker eventTracker)
	{
		Foundation.Annotations.Check.NotNull(authControlService, nameof(authControlService));
		Foundation.Annotations.Check.NotNull(messageToastService, nameof(messageToastService));
		Foundation.Annotations.Check.NotNull(eventTracker, nameof(eventTracker));

		_authControlService = authControlService;
		_messageToastService = messageToastService;
		_eventTracker = eventTracker;
	}

	public async Task AcceptAsync(VerificationData data, IWorkflowNavigator workflowNavigator)
	{
		// Attached before the request so the state change it triggers is caught.
		_authControlService.AuthStateChanged += HandleAuthStateChanged;

		try
		{
			_isVerifyAndRedirectRequest = data.IsDeepLinkVerification;
			// The outcome is handled in HandleAuthStateChanged, not from this await.
			await _authControlService.ConfirmEmailAsync(data.Email, data.Code).ConfigureAwait(false);
		}
		catch (AuthorizationException ex)
		{
			// Only AuthorizationException is caught. The handler is detached here so it does not
			// handle a later, unrelated state change.
			_authControlService.AuthStateChanged -= HandleAuthStateChanged;
			_messageToastService.Show(ex.Message, true, AuthTrackingKeys.VerifyingEmail, false);
		}
	}

	private void HandleAuthStateChanged(object sender, Foundation.Common.ValueEventArgs<AuthStateChangedData> e)
	{
		// Detach first so that only the state change following this request is handled.
		_authControlService.AuthStateChanged -= HandleAuthStateChanged;

		AuthState authState = e.Value.AuthState;
		Foundation.Common.Reason reason = e.Value.Reason;

		// A deep-link request is tracked as "Verification_Deeplink"; any other request is tracked
		// as "Verification_Code".
		string authMethodFieldValue = _isVerifyAndRedirectRequest ? "Verification_Deeplink" : "Verification_Code";
		SignInEvent signInEvent = new SignInEvent()
		{
			Action = "ConfirmEmail",
			AuthMethod = authMethodFieldValue,
			Notes = string.Format(
				"{0}.IsActive:{1} {0}.IsPremium:{2}",
				"AuthState.Subscription",
				authState.Subscription.IsActive,
				authState.Subscription.IsPremium)
		};

		if (!authState.IsAuthorized())
		{
			// EmailNotVerified gets the code-specific error text; every other failure reason gets
			// the general verification error.
			string authError = reason == AuthStateReason.EmailNotVerified ?
				VerificationCode_Notification_CodeError :
				VerificationCode_Notification_VerifyError;

			signInEvent.ErrorDescription = authError;
			_messageToastService.Show(authError, true, AuthTrackingKeys.VerifyingEmail, false);
		}

		// Tracked whether or not authorization succeeded; ErrorDescription is set only on failure.
		_eventTracker.Track(signInEvent);
	}
}
