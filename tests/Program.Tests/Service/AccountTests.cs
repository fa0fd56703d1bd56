using System;
using System.Threading.Tasks;
using Foundation.Common;
using Foundation.Composition;
using Foundation.Rpc.Client;
using Foundation.Rpc.Client.Communication;
using Foundation.Sdk.Composition.Modularity;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Microsoft.Extensions.Logging.Abstractions;
using Program.Tests.Client;
using Program.Tests.ClientPlugins;
using Suite.Client.Account;
using Suite.Client.Communication;
using Suite.Client.Presentation.ViewModels;
using Suite.Client.Presentation.Workflows.Profile;
using Suite.Common.Account;
using Suite.Common.Communication.Commands;
using Suite.Common.Communication.Queries;
using Xunit;

namespace Program.Tests.Service
{
    /// <summary>
    /// Sign-in, sign-out and the premium state: the client's auth state service, joined as the
    /// client's account component joins it over the client's RPC classes, drives the service's
    /// account classes, which sign in against the platform backend stand-in (its account is unpaid
    /// until the test pays for it).
    /// </summary>
    [Collection(ServiceCollection.Name)]
    public sealed class AccountTests : IDisposable
    {
        private readonly ServiceFixture _service;
        private readonly CommunicationInvalidatedActions _invalidated;
        private readonly AuthControlService _auth;

        public AccountTests(ServiceFixture service)
        {
            _service = service;
            // The constructor blocks until the auth service's initialization routines finish, so
            // every test starts from an initialized state.
            var initialization = new InitializationRoutines();
            // Built on the fixture's client and disposed in Dispose.
            _invalidated = new CommunicationInvalidatedActions(service.Client.GetInstance<ICommandQueryHandlerComponentAvailability>());
            _auth = new AuthControlService(NullLogger<AuthControlService>.Instance, service.Service, initialization,
                new PluginInitializationRoutines(), _invalidated, new ChannelInvalidationRoutines(), service.Callbacks);
            _auth.Initialize();
            initialization.WaitForInitializationAsync().GetAwaiter().GetResult();
        }

        public void Dispose()
        {
            _auth.Dispose();
            _invalidated.Dispose();
        }

        [Fact]
        public async Task SignInAuthorizesTheAccountAndSignOutEndsIt()
        {
            // The waiter is attached before sign-in, so the state change is not missed.
            var signedIn = NextAuthStateAsync(x => x.AuthState.IsAuthorized());
            await _auth.SignInAsync(ServiceFixture.UnpaidEmail, ClientAccount.Secure(ServiceFixture.UnpaidPassword)).ConfigureAwait(false);

            // The email is compared ignoring case.
            Assert.Equal(ServiceFixture.UnpaidEmail, (await signedIn.ConfigureAwait(false)).AuthState.Subscription.Email, StringComparer.OrdinalIgnoreCase);
            Assert.True(_auth.AuthState.IsAuthorized());
            // Checks the service's own state as well, not only the client's cached copy.
            Assert.True((await _service.Service.RequestAsync<AuthStateResponse>(new AuthStateQuery()).ConfigureAwait(false)).AuthState.IsAuthorized());

            var signedOut = NextAuthStateAsync(x => !x.AuthState.IsAuthorized());
            await _auth.SignOutAsync().ConfigureAwait(false);

            await signedOut.ConfigureAwait(false);
            Assert.False(_auth.AuthState.IsAuthorized());
        }

        [Fact]
        public async Task WrongPasswordIsRefused()
        {
            // A refused sign-in still raises a state change, one carrying a non-empty reason.
            var refused = NextAuthStateAsync(x => x.Reason != Reason.Empty);
            await _auth.SignInAsync(ServiceFixture.UnpaidEmail, ClientAccount.Secure("not-the-password")).ConfigureAwait(false);

            Assert.False((await refused.ConfigureAwait(false)).AuthState.IsAuthorized());
            Assert.False(_auth.AuthState.IsAuthorized());
        }

        [Fact]
        public async Task PremiumPageIsRefusedToTheUnpaidAccountUntilItsSubscriptionIsPaid()
        {
            var signedIn = NextAuthStateAsync(x => x.AuthState.IsAuthorized());
            await _auth.SignInAsync(ServiceFixture.UnpaidEmail, ClientAccount.Secure(ServiceFixture.UnpaidPassword)).ConfigureAwait(false);
            var unpaid = (await signedIn.ConfigureAwait(false)).AuthState.Subscription;
            Assert.False(unpaid.IsPremium);
            Assert.False(unpaid.IsActive);

            var region = new RegionStandIn();
            var refused = new ProfileWorkflow(region, _auth);
            // For the unpaid account the workflow exits without navigating anywhere.
            await refused.RunAsync().ConfigureAwait(false);
            Assert.Equal(WorkflowState.Exited, refused.State);
            Assert.Empty(region.Navigated);

            await _service.SetPaidAsync(ServiceFixture.UnpaidEmail, true).ConfigureAwait(false);
            try
            {
                var premium = NextAuthStateAsync(x => x.AuthState.Subscription.IsPremium);
                await _auth.SignInAsync(ServiceFixture.UnpaidEmail, ClientAccount.Secure(ServiceFixture.UnpaidPassword)).ConfigureAwait(false);
                Assert.True((await premium.ConfigureAwait(false)).AuthState.Subscription.IsActive);

                await new ProfileWorkflow(region, _auth).RunAsync().ConfigureAwait(false);
                Assert.Equal(typeof(IProfileViewModel), Assert.Single(region.Navigated));
            }
            finally
            {
                // Resets the account and session even if an assert failed, because the other tests
                // in the collection share this service and account.
                await _service.SetPaidAsync(ServiceFixture.UnpaidEmail, false).ConfigureAwait(false);
                await _auth.SignOutAsync().ConfigureAwait(false);
            }
        }

        private Task<AuthStateChangedData> NextAuthStateAsync(Func<AuthStateChangedData, bool> condition)
        {
            // Continuations run asynchronously, so awaiting code does not run inside the event
            // raise that is still unsubscribing the handler.
            var changed = new TaskCompletionSource<AuthStateChangedData>(TaskCreationOptions.RunContinuationsAsynchronously);
            // Declared first so the lambda can refer to itself when it unsubscribes.
            EventHandler<ValueEventArgs<AuthStateChangedData>> handler = null!;
            handler = (_, e) =>
            {
                if (condition(e.Value))
                {
                    _auth.AuthStateChanged -= handler;
                    changed.TrySetResult(e.Value);
                }
            };
            _auth.AuthStateChanged += handler;
            return Wait.ForAsync(changed.Task);
        }
    }

    /// <summary>
    /// The service's restart, on a service of its own.
    /// </summary>
    [Collection(ServiceRestartCollection.Name)]
    public sealed class AccountRestartTests
    {
        private readonly ServiceFixture _service;

        public AccountRestartTests(ServiceFixture service)
        {
            _service = service;
        }

        [Fact]
        public async Task SessionIsBackAfterARestart()
        {
            var invalidated = new CommunicationInvalidatedActions(_service.Client.GetInstance<ICommandQueryHandlerComponentAvailability>());
            // The auth service is disposed right after sign-in. The session lives on in the
            // service.
            using (var auth = new AuthControlService(NullLogger<AuthControlService>.Instance, _service.Service, new InitializationRoutines(),
                       new PluginInitializationRoutines(), invalidated, new ChannelInvalidationRoutines(), _service.Callbacks))
            {
                await auth.SignInAsync(ServiceFixture.UnpaidEmail, ClientAccount.Secure(ServiceFixture.UnpaidPassword)).ConfigureAwait(false);
            }

            // The account's TotalCleaner enrolment, which the account library's session answers.
            await _service.Service.RequestAsync<TotalCleanerStatusResponse>(new TotalCleanerStatusQuery(false)).ConfigureAwait(false);
            // Tied to the old client container, which Restart disposes.
            invalidated.Dispose();
            // Restart builds a new client, so _service.Service from here on resolves through the
            // new container.
            _service.Restart();
            try
            {
                var authState = (await _service.Service.RequestAsync<AuthStateResponse>(new AuthStateQuery()).ConfigureAwait(false)).AuthState;
                Assert.True(authState.IsAuthorized());
                Assert.Equal(ServiceFixture.UnpaidEmail, authState.Subscription.Email, StringComparer.OrdinalIgnoreCase);
                Assert.True((await _service.Service.RequestAsync<TotalCleanerStatusResponse>(new TotalCleanerStatusQuery(true)).ConfigureAwait(false)).Status.IsActivated);
            }
            finally
            {
                // Signs out whether or not the asserts passed.
                await _service.Service.ExecuteAsync(new SignOutCommand()).ConfigureAwait(false);
            }
        }
    }
}
