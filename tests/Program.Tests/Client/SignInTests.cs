using System;
using System.Linq;
using System.Threading.Tasks;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Suite.Client.Account;
using Suite.Client.Presentation.ViewModels;
using Suite.Client.Presentation.Workflows.Main.Login;
using Suite.Common.Account;
using Suite.Common.Browser;
using Suite.Common.Communication.Commands;
using Xunit;
using AuraResources = Suite.Client.Localization.Properties.Aura.Resources;

namespace Program.Tests.Client
{
    /// <summary>
    /// The login page's view model, submitting to the main workflow's login acceptor, which signs
    /// in through the client's auth service; the service's answer comes back as the auth state of
    /// the client's auth state service.
    /// </summary>
    [Collection(RpcCollection.Name)]
    public sealed class SignInTests
    {
        [Fact]
        public async Task SigningInOnTheLoginPageAuthorizesTheClient()
        {
            // IssuedToken is registered as a known type before the client's channel opens, so it
            // can be carried across it.
            using var service = new ServiceStandIn(typeof(IssuedToken));
            using var account = new ClientAccount(service);
            var toasts = new RecordingToasts();
            var tracker = new RecordingTracker();
            var login = LoginPage(account, toasts, tracker);

            // Subscribes before the command runs, so an auth state that arrives quickly is not
            // missed.
            var signedIn = account.NextAuthStateAsync(state => state.IsAuthorized());
            login.Email = ClientAccount.Email;
            login.Password = ClientAccount.Secure(ClientAccount.Password);
            ((IPresentationCommand)login.SignInCommand).Execute(null);

            var state = await signedIn.ConfigureAwait(false);
            // Exactly one sign-in reached the service, and it carried the address typed on the
            // page.
            Assert.Equal(ClientAccount.Email, Assert.Single(service.ExecutedOf<SignInCommand>()).Email);
            Assert.Equal(ClientAccount.Email, state.Subscription.Email);
            IAuthStateService authState = account.Auth;
            Assert.True(authState.AuthState.IsAuthorized());
            // The attempt and its outcome are tracked; no error is shown.
            await Wait.UntilAsync(() => tracker.Events.Count == 2).ConfigureAwait(false);
            Assert.Empty(toasts.Shown);

            // Subscribes before signing out, for the same reason as at sign-in.
            var signedOut = account.NextAuthStateAsync(s => !s.IsAuthorized());
            await account.Auth.SignOutAsync().ConfigureAwait(false);
            await signedOut.ConfigureAwait(false);
            Assert.False(authState.AuthState.IsAuthorized());
        }

        [Fact]
        public async Task AWrongPasswordShowsTheLoginError()
        {
            using var service = new ServiceStandIn(typeof(IssuedToken));
            using var account = new ClientAccount(service);
            var toasts = new RecordingToasts();
            var login = LoginPage(account, toasts, new RecordingTracker());

            login.Email = ClientAccount.Email;
            login.Password = ClientAccount.Secure("not-the-password");
            ((IPresentationCommand)login.SignInCommand).Execute(null);

            await Wait.UntilAsync(() => toasts.Shown.Count > 0).ConfigureAwait(false);
            Assert.False(account.Auth.AuthState.IsAuthorized());
            // The toast holds the wrong-password message with its error flag set. It is the only
            // toast shown.
            Assert.Equal((AuraResources.Login_Notification_LoginWrongPasswordError, true), toasts.Shown.Single());
        }

        [Fact]
        public void SignInIsUnavailableUntilAValidEmailAndAPasswordAreEntered()
        {
            using var service = new ServiceStandIn(typeof(IssuedToken));
            using var account = new ClientAccount(service);
            var login = LoginPage(account, new RecordingToasts(), new RecordingTracker());

            // A fresh page cannot sign in.
            Assert.False(login.SignInCommand.CanExecute(null));

            // A password with an invalid address is still refused, so both conditions are needed.
            login.Email = "not an address";
            login.Password = ClientAccount.Secure("secret");
            Assert.False(login.SignInCommand.CanExecute(null));

            login.Email = ClientAccount.Email;
            Assert.True(login.SignInCommand.CanExecute(null));
        }

        /// <summary>
        /// The login page as the main workflow shows it: empty, submitting its data to the login
        /// acceptor.
        /// </summary>
        private static LoginViewModel LoginPage(ClientAccount account, RecordingToasts toasts, RecordingTracker tracker)
        {
            var acceptor = new LoginDataAcceptor(account.Auth, toasts, tracker);
            var login = new LoginViewModel(new LoginSubmission(acceptor), new LoginData(string.Empty),
                ClientAccount.Unused<IExternalUrlsSource>(), ClientAccount.Unused<IBrowserService>(), new EmailValidationService());
            // Initialize runs before the test sets any field, as it would when the workflow shows
            // the page.
            login.Initialize();
            return login;
        }

        /// <summary>
        /// Hands the login page's data to the login acceptor, as the main workflow does.
        /// </summary>
        private sealed class LoginSubmission : IWorkflowDataAcceptor
        {
            private readonly LoginDataAcceptor _acceptor;

            public LoginSubmission(LoginDataAcceptor acceptor)
            {
                _acceptor = acceptor;
            }

            public Task SubmitAsync<TData>(TData data)
                where TData : class
            {
                // Only LoginData is handed on. Any other data completes at once without effect.
                return data is LoginData loginData ? _acceptor.AcceptAsync(loginData, null!) : Task.CompletedTask;
            }

            public void Push<TData>(TData data)
                where TData : class
            {
            }
        }
    }
}
