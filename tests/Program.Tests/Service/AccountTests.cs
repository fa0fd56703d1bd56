using System;
using System.Linq;
using System.Security;
using System.Threading.Tasks;
using Foundation.Common.Security;
using Foundation.Rpc.Client;
using Suite.Common.Account;
using Suite.Common.Communication.Callbacks;
using Suite.Common.Communication.Commands;
using Suite.Common.Communication.Queries;
using Xunit;

namespace Program.Tests.Service
{
    /// <summary>
    /// Sign-in, sign-out and the premium state, through the service's account classes, against the
    /// platform backend stand-in (its account is unpaid until the test pays for it).
    /// </summary>
    [Collection(ServiceCollection.Name)]
    public sealed class AccountTests
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromMinutes(1);

        private readonly ServiceFixture _service;

        public AccountTests(ServiceFixture service)
        {
            _service = service;
        }

        [Fact]
        public async Task SignInAuthorizesTheAccountAndSignOutEndsIt()
        {
            var signedIn = _service.Callbacks.WaitForAsync<AuthStateCallback>(x => x.AuthState.IsAuthorized(), Timeout);

            await SignInAsync(ServiceFixture.UnpaidEmail, ServiceFixture.UnpaidPassword).ConfigureAwait(false);

            var state = (await signedIn.ConfigureAwait(false)).AuthState;
            Assert.Equal(ServiceFixture.UnpaidEmail, state.Subscription.Email, StringComparer.OrdinalIgnoreCase);
            Assert.True((await GetAuthStateAsync().ConfigureAwait(false)).IsAuthorized());

            var signedOut = _service.Callbacks.WaitForAsync<AuthStateCallback>(x => !x.AuthState.IsAuthorized(), Timeout);
            await _service.Service.ExecuteAsync(new SignOutCommand()).ConfigureAwait(false);

            await signedOut.ConfigureAwait(false);
            Assert.False((await GetAuthStateAsync().ConfigureAwait(false)).IsAuthorized());
        }

        [Fact]
        public async Task WrongPasswordIsRefused()
        {
            var refused = _service.Callbacks.WaitForAsync<AuthStateCallback>(x => x.Reason == AuthStateReason.InvalidCredentials, Timeout);

            await SignInAsync(ServiceFixture.UnpaidEmail, "not-the-password").ConfigureAwait(false);

            Assert.False((await refused.ConfigureAwait(false)).AuthState.IsAuthorized());
            Assert.False((await GetAuthStateAsync().ConfigureAwait(false)).IsAuthorized());
        }

        [Fact]
        public async Task UnpaidAccountIsNotPremiumUntilItsSubscriptionIsPaid()
        {
            var signedIn = _service.Callbacks.WaitForAsync<AuthStateCallback>(x => x.AuthState.IsAuthorized(), Timeout);
            await SignInAsync(ServiceFixture.UnpaidEmail, ServiceFixture.UnpaidPassword).ConfigureAwait(false);

            // The premium-only state is refused to the account whose subscription is not paid.
            var unpaid = (await signedIn.ConfigureAwait(false)).AuthState;
            Assert.False(unpaid.Subscription.IsPremium);
            Assert.False(unpaid.Subscription.IsActive);

            await _service.SetPaidAsync(ServiceFixture.UnpaidEmail, true).ConfigureAwait(false);
            try
            {
                var premium = _service.Callbacks.WaitForAsync<AuthStateCallback>(x => x.AuthState.Subscription.IsPremium, Timeout);
                await SignInAsync(ServiceFixture.UnpaidEmail, ServiceFixture.UnpaidPassword).ConfigureAwait(false);

                Assert.True((await premium.ConfigureAwait(false)).AuthState.Subscription.IsActive);
            }
            finally
            {
                await _service.SetPaidAsync(ServiceFixture.UnpaidEmail, false).ConfigureAwait(false);
                await _service.Service.ExecuteAsync(new SignOutCommand()).ConfigureAwait(false);
            }
        }

        private async Task SignInAsync(string email, string password)
        {
            using var securePassword = new SecureString();
            Array.ForEach(password.ToArray(), securePassword.AppendChar);
            using var serializer = new SecureStringSerializer(securePassword);
            using var command = new SignInCommand(email, ObjectProtector.ProtectBytes(serializer.Serialize()));

            await _service.Service.ExecuteAsync(command).ConfigureAwait(false);
        }

        private async Task<AuthState> GetAuthStateAsync()
        {
            var response = await _service.Service.RequestAsync<AuthStateResponse>(new AuthStateQuery()).ConfigureAwait(false);

            return response.AuthState;
        }
    }
}
