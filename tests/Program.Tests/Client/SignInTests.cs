using System;
using System.Linq;
using System.Threading.Tasks;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Program.Tests.Service;
using Suite.Client.Account;
using Suite.Client.Presentation.ViewModels;
using Suite.Client.Presentation.Workflows.Main.Login;
using Suite.Common.Account;
using Suite.Common.Browser;
using Xunit;
using AuraResources = Suite.Client.Localization.Properties.Aura.Resources;

namespace Program.Tests.Client
{
    /// <summary>
    /// The login page's view model, submitting to the main workflow's login acceptor, which signs
    /// in through the client's auth service against the running service.
    /// </summary>
    [Collection(ServiceCollection.Name)]
    public sealed class SignInTests
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromMinutes(1);

        private readonly ServiceFixture _service;

        public SignInTests(ServiceFixture service)
        {
            _service = service;
        }

        [Fact]
        public async Task SigningInOnTheLoginPageAuthorizesTheClient()
        {
            using var account = new ClientAccount(_service);
            var toasts = new RecordingToasts();
            var tracker = new RecordingTracker();
            var login = LoginPage(account, toasts, tracker);

            var signedIn = account.NextAuthStateAsync(state => state.IsAuthorized(), Timeout);
            login.Email = ServiceFixture.UnpaidEmail;
            login.Password = ClientAccount.Secure(ServiceFixture.UnpaidPassword);
            ((IPresentationCommand)login.SignInCommand).Execute(null);

            var state = await signedIn.ConfigureAwait(false);
            try
            {
                Assert.Equal(ServiceFixture.UnpaidEmail, state.Subscription.Email, StringComparer.OrdinalIgnoreCase);
                Assert.True(account.Auth.AuthState.IsAuthorized());
                // The attempt and its outcome are tracked; no error is shown.
                await WaitForAsync(() => tracker.Events.Count == 2).ConfigureAwait(false);
                Assert.DoesNotContain(toasts.Shown, toast => toast.IsError);
            }
            finally
            {
                var signedOut = account.NextAuthStateAsync(s => !s.IsAuthorized(), Timeout);
                await account.Auth.SignOutAsync().ConfigureAwait(false);
                await signedOut.ConfigureAwait(false);
            }
        }

        [Fact]
        public async Task AWrongPasswordShowsTheLoginError()
        {
            using var account = new ClientAccount(_service);
            var toasts = new RecordingToasts();
            var login = LoginPage(account, toasts, new RecordingTracker());

            var refused = account.NextAuthStateAsync(state => !state.IsAuthorized(), Timeout);
            login.Email = ServiceFixture.UnpaidEmail;
            login.Password = ClientAccount.Secure("not-the-password");
            ((IPresentationCommand)login.SignInCommand).Execute(null);

            await refused.ConfigureAwait(false);
            await WaitForAsync(() => toasts.Shown.Count > 0).ConfigureAwait(false);

            Assert.False(account.Auth.AuthState.IsAuthorized());
            Assert.Equal((AuraResources.Login_Notification_LoginWrongPasswordError, true), toasts.Shown.Single());
        }

        [Fact]
        public void SignInIsUnavailableUntilAValidEmailAndAPasswordAreEntered()
        {
            using var account = new ClientAccount(_service);
            var login = LoginPage(account, new RecordingToasts(), new RecordingTracker());

            Assert.False(login.SignInCommand.CanExecute(null));

            login.Email = "not an address";
            login.Password = ClientAccount.Secure("secret");
            Assert.False(login.SignInCommand.CanExecute(null));

            login.Email = ServiceFixture.UnpaidEmail;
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
            login.Initialize();
            return login;
        }

        private static async Task WaitForAsync(Func<bool> condition)
        {
            var deadline = DateTime.UtcNow + Timeout;
            while (!condition())
            {
                if (DateTime.UtcNow > deadline)
                {
                    throw new TimeoutException("The condition did not hold within " + Timeout);
                }

                await Task.Delay(50).ConfigureAwait(false);
            }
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
                return data is LoginData loginData ? _acceptor.AcceptAsync(loginData, null!) : Task.CompletedTask;
            }

            public void Push<TData>(TData data)
                where TData : class
            {
            }
        }
    }
}
