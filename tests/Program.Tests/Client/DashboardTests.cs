using System;
using System.Linq;
using System.Threading.Tasks;
using Foundation.Common;
using Foundation.Composition.Extensibility;
using Foundation.Composition.Lifetimes;
using Foundation.Rpc.Client;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Suite.Client.Account;
using Suite.Client.Presentation.ViewModels;
using Suite.Common.Account;
using Suite.Common.Communication.Queries;
using Xunit;

namespace Program.Tests.Client
{
    /// <summary>
    /// The dashboard's view model: the cards and states the plugins add through their catalogs,
    /// and the signed-in user's name from the profile the client asks the service for.
    /// </summary>
    [Collection(RpcCollection.Name)]
    public sealed class DashboardTests : IDisposable
    {
        private readonly ServiceStandIn _service = new ServiceStandIn(typeof(IssuedToken));
        private readonly PluginCatalog<IFactory<IDashboardCardViewModel>> _cards = new PluginCatalog<IFactory<IDashboardCardViewModel>>();
        private readonly PluginCatalog<IFactory<IDashboardStateViewModel>> _states = new PluginCatalog<IFactory<IDashboardStateViewModel>>();
        private readonly PluginCatalog<IFactory<IDashboardBannerViewModel>> _banners = new PluginCatalog<IFactory<IDashboardBannerViewModel>>();

        public void Dispose()
        {
            _service.Dispose();
        }

        [Fact]
        public void CardsOfThePluginsAreShownInTheirOrderUntilTheyAreRemoved()
        {
            using var account = new ClientAccount(_service);
            var dashboard = Dashboard(account, out _);

            var second = new Card(2);
            var first = new Card(1);
            // Registered before the first card, yet shown after it: the cards go by Order, not by
            // when they were registered.
            var secondRegistration = _cards.Register(new Factory<IDashboardCardViewModel>(() => second));
            // Disposing a registration takes the card off the dashboard.
            using (_cards.Register(new Factory<IDashboardCardViewModel>(() => first)))
            {
                Assert.Equal(new IDashboardCardViewModel[] { first, second }, dashboard.Cards.ToArray());
            }

            Assert.Equal(new IDashboardCardViewModel[] { second }, dashboard.Cards.ToArray());
            secondRegistration.Dispose();
            Assert.Empty(dashboard.Cards);
        }

        [Fact]
        public void AStateInErrorPutsTheDashboardInErrorWithItsMessage()
        {
            using var account = new ClientAccount(_service);
            var state = new State { Priority = 1 };
            // Registered before the dashboard is created, so the dashboard has to pick up existing
            // registrations.
            _states.Register(new Factory<IDashboardStateViewModel>(() => state));
            var dashboard = Dashboard(account, out _);

            Assert.False(dashboard.IsError);
            Assert.Null(dashboard.ErrorMessage);

            state.ErrorMessage = "Real-time protection is off";
            state.IsError = true;

            // No wait before this check: the dashboard must follow the state's property
            // notifications at once.
            Assert.True(dashboard.IsError);
            Assert.Equal("Real-time protection is off", dashboard.ErrorMessage);
        }

        [Fact]
        public async Task TheUserNameIsTheFirstNameOfTheProfileTheServiceGivesAfterSignIn()
        {
            using var account = new ClientAccount(_service);
            var dashboard = Dashboard(account, out var profiles);
            // Before sign-in the profile is ProfileInfo.Empty.
            Assert.Equal(ProfileInfo.Empty, profiles.ProfileInfo);

            // Subscribed before the sign-in starts, so the callback cannot come first and be
            // missed.
            var signedIn = account.NextAuthStateAsync(state => state.IsAuthorized());
            await account.Auth.SignInAsync(ClientAccount.Email, ClientAccount.Secure(ClientAccount.Password)).ConfigureAwait(false);
            await signedIn.ConfigureAwait(false);

            // The profile service asks for the profile with the new access token.
            await Wait.UntilAsync(() => profiles.ProfileInfo == ClientAccount.Profile).ConfigureAwait(false);
            // The user name is only the first name.
            Assert.Equal(ClientAccount.Profile.FirstName, dashboard.UserName);
        }

        /// <summary>
        /// The dashboard as the dashboard workflow shows it, over the plugin catalogs and the
        /// client's profile service.
        /// </summary>
        private DashboardViewModel Dashboard(ClientAccount account, out ProfileInfoService profiles)
        {
            // Over the same auth service and invalidation actions as the account, and initialized
            // before the dashboard reads it.
            profiles = new ProfileInfoService(account.Auth, _service.Service, account.Invalidated);
            profiles.Initialize();
            var dashboard = new DashboardViewModel(_cards, _states, _banners, profiles, new NoPartner());
            dashboard.Initialize();
            return dashboard;
        }

        private sealed class Factory<T> : IFactory<T>
            where T : class
        {
            private readonly Func<T> _create;

            public Factory(Func<T> create)
            {
                _create = create;
            }

            /// <summary>
            /// Ignores the lifetime strategy and dependencies and gives the same instance on every
            /// call.
            /// </summary>
            public T Create(ILifetimeStrategy<T> lifetimeStrategy, params ExplicitDependency[] dependencies) => _create();
        }

        private sealed class Card : ViewModel, IDashboardCardViewModel
        {
            public Card(int order)
            {
                Order = order;
            }

            public int Order { get; }

            public IPresentationCommand OpenDetailsCommand { get; } = new DelegateCommand(() => { });
        }

        private sealed class State : ViewModel, IDashboardStateViewModel
        {
            private bool _isError;
            private string _errorMessage = null!;

            public bool IsError
            {
                get => _isError;
                set => SetProperty(ref _isError, value);
            }

            /// <summary>
            /// Always false.
            /// </summary>
            public bool IsActive => false;

            public string ErrorMessage
            {
                get => _errorMessage;
                set => SetProperty(ref _errorMessage, value);
            }

            public int Priority { get; set; }
        }

        /// <summary>
        /// The product without a partner.
        /// </summary>
        private sealed class NoPartner : IPartnerInfoService
        {
            public event EventHandler<ValueEventArgs<SuitePartner>> PartnerChanged
            {
                // The partner never changes here, so no handler is kept.
                add { }
                remove { }
            }

            public SuitePartner Partner => SuitePartner.None;
        }
    }
}
