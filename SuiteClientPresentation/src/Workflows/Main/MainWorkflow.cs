/*
 * Runs the main region from start-up until the user may proceed, then hands off to a home
 * workflow. On run it shows a privacy policy screen or starts authentication. Authentication
 * subscribes to auth-state changes and email-activation deep links, then routes the current auth
 * state to the login, not-premium or email-confirmed screen, or onward. Screens report back
 * through OnSubmitAsync, which dispatches on the data's type to acceptors or further navigation.
 * Once plugin initialization finishes the workflow exits, and OnExit detaches both handlers and
 * runs a transient home workflow.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;

using NLog;

using Foundation.Annotations;
using Foundation.Common.Data.Persistence;
using Foundation.Common.Data;
using Foundation.Sdk.Presentation.ViewModels.Navigation;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Foundation.Sdk.Presentation.Threading;
using Foundation.Sdk.Composition;
using Foundation.Composition.Extensibility;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Composition.Modularity;

using Suite.Client.Account;
using Suite.Client.Consent;
using Suite.Client.Presentation.Workflows.Main.Onboarding;
using Suite.Client.Presentation.Workflows.Main.Login;
using Suite.Client.Presentation.Workflows.Main.Verification;
using Suite.Client.Presentation.Workflows.Dashboard;
using Suite.Client.Presentation.ViewModels;
using Suite.Client.Presentation.Workflows.Main.ForgotPassword;
using Suite.Client.Presentation.DeepLink;
using Suite.Client.PrivacyPolicy;
using Foundation.Common;
using Suite.Common.Account;

namespace Suite.Client.Presentation.Workflows.Main
{
	/// <summary>
	/// Provides the main workflow which determines the flow of the application.
	/// </summary>
	internal sealed class MainWorkflow : Workflow
	{
		#region fields

		private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
		private readonly IHomeWorkflowFactory homeWorkflowFactory;
		private readonly IWorkflowManager workflowManager;
		private readonly IAuthStateService authStateService;
		private readonly IPluginCatalog<IOnboardingPageFactory> onboardingPages;
		private readonly LoginDataAcceptor loginDataAcceptor;
		private readonly VerificationDataAcceptor verificationDataAcceptor;
		private readonly IUserConsentHistorian userConsentHistorian;
		private readonly IUIThreadScheduler mainThreadScheduler;
		private readonly IPluginInitializationRoutines pluginInitializationRoutines;
		/// <summary>
		/// Written on each LoginData submission and read when an unauthorized state reopens the
		/// login screen, so the email the user last typed is filled in again.
		/// </summary>
		private readonly Valuable<string> lastSubmittedUserEmail;
		private readonly IDeepLinkHandlerService deepLinkHandlerService;
		private readonly IPrivacypolicyPresenterService privacyPolicyPresenterService;

		
		#endregion

		#region constructors
		public MainWorkflow(
			IRegionLeasing regionLeasing,
			IHomeWorkflowFactory homeWorkflowFactory,
			IWorkflowManager workflowManager,
			IAuthStateService authStateService,
			IPluginCatalog<IOnboardingPageFactory> startupWorkflowPages,
			LoginDataAcceptor loginDataAcceptor,
			VerificationDataAcceptor verificationDataAcceptor,
			IUserConsentHistorian userConsentHistorian,
			IPrivacypolicyPresenterService privacyPolicyPresenterService,
			IDataContainer dataContainer,
			IUIThreadScheduler mainThreadScheduler,
			IPluginInitializationRoutines pluginInitializationRoutines,
			IDeepLinkHandlerService deepLinkHandlerService)
			: base(regionLeasing)
		{
			this.homeWorkflowFactory = Check.NotNull(homeWorkflowFactory, nameof(homeWorkflowFactory));
			this.workflowManager = Check.NotNull(workflowManager, nameof(workflowManager));
			this.authStateService = Check.NotNull(authStateService, nameof(authStateService));
			this.onboardingPages = Check.NotNull(startupWorkflowPages, nameof(startupWorkflowPages));
			this.loginDataAcceptor = Check.NotNull(loginDataAcceptor, nameof(loginDataAcceptor));
			this.verificationDataAcceptor = Check.NotNull(verificationDataAcceptor, nameof(verificationDataAcceptor));
			this.userConsentHistorian = Check.NotNull(userConsentHistorian, nameof(userConsentHistorian));
			this.mainThreadScheduler = Check.NotNull(mainThreadScheduler, nameof(mainThreadScheduler));
			// The value is created under the field's own name and starts as an empty string, so
			// before any login submission the login screen opens with a blank email.
			this.lastSubmittedUserEmail = Check.NotNull(dataContainer, nameof(dataContainer)).CreateValuable(nameof(this.lastSubmittedUserEmail), string.Empty).AsSafeSet();
			this.pluginInitializationRoutines = Check.NotNull(pluginInitializationRoutines, nameof(pluginInitializationRoutines));
			this.deepLinkHandlerService = Check.NotNull(deepLinkHandlerService, nameof(deepLinkHandlerService));
			this.privacyPolicyPresenterService = Check.NotNull(privacyPolicyPresenterService, nameof(privacyPolicyPresenterService));
		}
		#endregion

		#region properties

		public override Region Region => PresentationRegions.Main;

		#endregion

		#region methods

		protected override async Task OnRunAsync(params ExplicitDependency[] dependencies)
		{
			// Authentication is not started on this path; it begins only when the policy screen
			// later submits PrivacyPolicyData.
			if (await this.privacyPolicyPresenterService.IsPrivacyPolicyDisplayRequired())
			{
				this.ShowPrivacyPolicy();
			}
			else
			{
				this.StartAuthentication();
			}
		}

		private void StartAuthentication()
		{
			// Handlers are attached before the current state is read, so a change raised between
			// the read and the subscription is not missed.
			this.authStateService.AuthStateChanged += this.HandleAuthStateChanged;
			this.deepLinkHandlerService.OnEmailActivation += this.HandleDeepLinkEmailActivation;

			// The state already present is handled with no reason, so neither the EmailVerified
			// nor the EmailNotVerified branch can apply to it.
			ProceedAuthState(this.authStateService.AuthState);
		}

		protected override async Task OnSubmitAsync<TData>(TData data)
		{
			// The base handler runs first; each branch below returns, so a submission triggers at
			// most one action.
			await base.OnSubmitAsync(data).ConfigureAwait(false);
			if (data is LoginData loginData)
			{
				// Stored before the acceptor runs, so if the attempt leaves the user unauthorized
				// the login screen reappears with this email.
				this.lastSubmittedUserEmail.Value = loginData.Email;
				await this.loginDataAcceptor.AcceptAsync(loginData, this.Navigator).ConfigureAwait(false);
				return;
			}

			if (data is OnboardingData)
			{
				this.TryShowOnboardingOrExit();
				return;
			}

			if (data is ForgotPasswordData forgotPasswordData)
			{
				this.Navigator.Navigate<IForgotPasswordViewModel>(ExplicitDependency.From(forgotPasswordData));
				return;
			}

			if (data is VerificationData verificationData)
			{
				await this.verificationDataAcceptor.AcceptAsync(verificationData, this.Navigator).ConfigureAwait(false);
				return;
			}

			if (data is ResetLinkData resetLinkData)
			{
				this.Navigator.Navigate<IVerificationCodeViewModel>(ExplicitDependency.From(resetLinkData));
				return;
			}

			if(data is WorkflowData workflowData)
			{
				// Senders not listed here fall through to the PrivacyPolicyData check below.
				switch (workflowData.Sender)
				{
					case IEmailConfirmedViewModel _:
						this.TryShowOnboardingOrExit();
						return;
					case IForgotPasswordViewModel _:
					case IVerificationCodeViewModel _:
						// Going back from the forgot-password or verification-code screen opens
						// login with an empty email; the data is disposed once Navigate returns.
						using (var emptyLoginData = new LoginData(string.Empty))
						{
							this.Navigator.Navigate<ILoginViewModel>(ExplicitDependency.From(emptyLoginData));
						}
						return;
				}
			}

			if (data is PrivacyPolicyData)
			{
				this.StartAuthentication();
			}
		}
		
		/// <summary>
		/// Handlers are detached first, so auth or deep-link events arriving during the handoff no
		/// longer navigate this workflow; base.OnExit runs only after the home workflow's RunAsync
		/// completes.
		/// </summary>
		protected override async void OnExit()
		{
			Logger.Trace(nameof(this.OnExit));

			this.authStateService.AuthStateChanged -= this.HandleAuthStateChanged;
			this.deepLinkHandlerService.OnEmailActivation -= this.HandleDeepLinkEmailActivation;

			await this.workflowManager.RunAsync(this.homeWorkflowFactory.HomeWorkflow.Factory.CreateTransient()).ConfigureAwait(false);
			base.OnExit();
		}

		private void HandleDeepLinkEmailActivation(string token)
		{
			// The activation token opens the verification code screen, the same screen
			// ResetLinkData opens when submitted through OnSubmitAsync.
			using (var resetLinkData = new ResetLinkData(token, true))
			{
				this.Navigator.Navigate<IVerificationCodeViewModel>(ExplicitDependency.From(resetLinkData));
			}
		}

		private void HandleAuthStateChanged(object sender, ValueEventArgs<AuthStateChangedData> e)
		{
			// Work is marshalled to the UI thread, and state changes arriving while the workflow
			// is not Started are ignored.
			this.mainThreadScheduler.Invoke(() =>
			{
				if (base.State != WorkflowState.Started)
				{
					return;
				}

				this.ProceedAuthState(e.Value.AuthState, e.Value.Reason);
			});
		}

		/// <summary>
		/// Picks the next screen. Example: authorized, premium, reason EmailVerified opens the
		/// email-confirmed screen; with any other reason it goes to plugin initialization and exit.
		/// Unauthorized with EmailNotVerified changes nothing.
		/// </summary>
		private void ProceedAuthState(AuthState authState, Reason reason = null)
		{
			var isAuthorized = authState.IsAuthorized();
			var subscriptionInfo = authState.Subscription;

			Logger.Trace(CultureInfo.InvariantCulture, "{0}: {1}, {2}, {3}", nameof(this.ProceedAuthState), subscriptionInfo.Email, isAuthorized, subscriptionInfo.IsActive, subscriptionInfo.IsPremium);

			if (isAuthorized == false)
			{
				// The null check comes before the comparison, so a missing reason never matches.
				if (reason != null && reason == AuthStateReason.EmailNotVerified) return;

				// If login is already showing it is not reopened, so what the user has typed there
				// is kept.
				if (this.CurrentContentType != typeof(ILoginViewModel))
				{
					using (var loginData = new LoginData(lastSubmittedUserEmail.Value))
					{
						this.Navigator.Navigate<ILoginViewModel>(ExplicitDependency.From(loginData));
					}
				}
				else return;
			}
			else
			{
				// Premium is checked before the EmailVerified reason, so a non-premium user never
				// sees the email-confirmed screen.
				if (!subscriptionInfo.IsPremium)
				{
					this.Navigator.Navigate<ISubscriptionNotPremiumViewModel>();
					return;
				}

				if (reason != null && reason == AuthStateReason.EmailVerified)
				{
					this.Navigator.Navigate<IEmailConfirmedViewModel>();
					return;
				}

				this.TryShowOnboardingOrExit();
			}
		}

		/// <summary>
		/// Declared async void, so callers do not wait for it; both OnSubmitAsync and
		/// ProceedAuthState return before initialization ends.
		/// </summary>
		private async void TryShowOnboardingOrExit()
		{
			Logger.Trace(nameof(TryShowOnboardingOrExit));

			await this.pluginInitializationRoutines.InitializeAsync().ConfigureAwait(false);
			// ConfigureAwait(false) may resume off the UI thread, so ExitWorkflow is posted back
			// to it.
			this.mainThreadScheduler.Invoke(() => this.Navigator.ExitWorkflow());
		}

		private void ShowPrivacyPolicy()
		{
			this.Navigator.Navigate<IPrivacyPolicyViewModel>();
		}

		#endregion
	}
}
