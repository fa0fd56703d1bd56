/*
 * Runs a sign-in for the login workflow and reports how it turned out. AcceptAsync attaches
 * HandleAuthStateChanged, tracks a start event, then awaits SignInAsync. The outcome arrives
 * through the AuthStateChanged event, and the handler detaches itself so it runs once per attempt.
 * A failed outcome is mapped from its reason to a localized toast, and the tracked event always
 * records the subscription flags.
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

namespace Suite.Client.Presentation.Workflows.Main.Login;

internal sealed class LoginDataAcceptor : IWorkflowDataAcceptor<LoginData>
{
	private readonly IAuthControlService _authControlService;
	private readonly IMessageToastService _messageToastService;
	private readonly IMetaEventTracker _eventTracker;

	public LoginDataAcceptor(IAuthControlService authControlService, IMessageToastService messageToastService, IMetaEventTracker eventTracker)
	{
		_authControlService = authControlService;
		_messageToastService = messageToastService;
		_eventTracker = eventTracker;
	}

	public async Task AcceptAsync(LoginData data, IWorkflowNavigator workflowNavigator)
	{
		// Attached before the request so that a state change raised while SignInAsync runs is not
		// missed.
		_authControlService.AuthStateChanged += HandleAuthStateChanged;

		try
		{
			SignInEvent startEvent = new SignInEvent()
			{
				Action = "SignIn",
				AuthMethod = "Login",
				Notes = "Email"
			};
			_eventTracker.Track(startEvent);

			// The outcome of this call is handled in HandleAuthStateChanged, not here.
			await _authControlService.SignInAsync(data.Email, data.Password).ConfigureAwait(false);
		}
		catch (AuthorizationException ex)
		{
			// Only AuthorizationException is shown as a toast. The handler is detached, since no
			// state change follows a thrown request.
			_authControlService.AuthStateChanged -= HandleAuthStateChanged;
			_messageToastService.Show(ex.Message, true, AuthTrackingKeys.SigningIn, false);
		}
		catch
		{
			// Any other exception also detaches the handler before it is rethrown, so a failed
			// attempt leaves no subscription behind.
			_authControlService.AuthStateChanged -= HandleAuthStateChanged;
			throw;
		}
	}

	private void HandleAuthStateChanged(object sender, Foundation.Common.ValueEventArgs<AuthStateChangedData> e)
	{
		// Detach first so the handler deals only with the state change from this attempt.
		_authControlService.AuthStateChanged -= HandleAuthStateChanged;

		AuthState authState = e.Value.AuthState;
		Foundation.Common.Reason reason = e.Value.Reason;

		// Notes records the subscription flags, e.g. "AuthState.Subscription.IsActive:True
		// AuthState.Subscription.IsPremium:False".
		SignInEvent signInEvent = new SignInEvent()
		{
			Action = "SignIn",
			AuthMethod = "Login",
			Notes = string.Format(
				"{0}.IsActive:{1} {0}.IsPremium:{2}",
				"AuthState.Subscription",
				authState.Subscription.IsActive,
				authState.Subscription.IsPremium)
		};

		if (!authState.IsAuthorized())
		{
			string authError;
			if (reason == AuthStateReason.InvalidCredentials)
			{
				authError = Login_Notification_LoginWrongPasswordError;
			}
			else if (reason == AuthStateReason.AuthRequestThrottled)
			{
				authError = Login_Notification_LoginReqThrottlingError;
			}
			else if (reason == AuthStateReason.AccountLocked)
			{
				authError = Login_Notification_LoginLockedError;
			}
			else if (reason == AuthStateReason.RequestError)
			{
				authError = Login_Notification_LoginServerError;
			}
			else if (reason == AuthStateReason.DeviceLimitExceeded)
			{
				authError = Login_Notification_LoginDeviceLimitError;
			}
			else if (reason == AuthStateReason.NoInternetConnection)
			{
				authError = Login_Notification_NoInternetError;
			}
			else
			{
				// Any reason not matched above gets the generic error text.
				authError = Login_Notification_LoginUnknownError;
			}


			signInEvent.ErrorDescription = authError;
			_messageToastService.Show(authError, true, AuthTrackingKeys.SigningIn, false);
		}

		// Tracked for success and failure alike; only a failure sets ErrorDescription.
		_eventTracker.Track(signInEvent);
	}
}
