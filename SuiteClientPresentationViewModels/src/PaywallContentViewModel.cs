/*
 * Supplies the paywall's price texts and link commands, choosing between two price sets by the
 * account's subscription cohort. Prices are fixed static values: monthly figures are truncated to
 * whole numbers, and annual figures are formatted as currency with the invariant culture. Cohort
 * is read from the auth state service on every access, so the text properties use the current
 * subscription each time they are evaluated. All three commands open external pages in the browser
 * through the URL source. While initialized, the view model listens for auth state changes and
 * announces a Cohort change on each one.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Foundation.Annotations;
using Foundation.Auth;
using Foundation.Common;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Suite.Client.Account;
using Suite.Client.Localization.Properties.Aura;
using Suite.Common.Account;
using Suite.Common.Browser;

namespace Suite.Client.Presentation.ViewModels
{
    internal sealed class PaywallContentViewModel : ViewModel, IPaywallContentViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Math.Truncate drops the fraction without rounding, so 82.059... becomes 82 before the
        /// cast to int.
        /// </summary>
        private static readonly int _monthStandardKLPrice = (int)(Math.Truncate(d: 82.05910295514775));
        private static readonly int _monthStandardPrice = (int)(Math.Truncate(d: 76.058802940147));
        /// <summary>
        /// The C format with the invariant culture uses the invariant currency symbol and two
        /// decimals, so 47.88 becomes ¤47.88 whatever the user's locale is.
        /// </summary>
        private static readonly string _annuallyAuraPrice = string.Format(CultureInfo.InvariantCulture, format: "{0:C}", arg0: 47.88);
        private static readonly string _annuallyAuraKLPrice = string.Format(provider: CultureInfo.InvariantCulture, format: "{0:C}", arg0: 35.88);
        private static readonly string _annuallyStandardPrice = string.Format(provider: CultureInfo.InvariantCulture, format: "{0:C}", arg0: 199.99);


        private readonly IBrowserService _browserService;
        private readonly IExternalUrlsSource _externalUrlsSource;
        private readonly IAuthStateService _authStateService;

        private readonly IPresentationCommand _subscribeCommand;
        private readonly IPresentationCommand _termsOfServiceCommand;
        private readonly IPresentationCommand _privacyPolicyCommand;

        public PaywallContentViewModel(
            IAuthStateService authStateService,
            IExternalUrlsSource externalUrlsSource,
            IBrowserService browserService)
        {
            Check.NotNull(authStateService, nameof(authStateService));
            Check.NotNull(browserService, nameof(browserService));
            Check.NotNull(externalUrlsSource, nameof(externalUrlsSource));

            _browserService = browserService;
            _externalUrlsSource = externalUrlsSource;
            _authStateService = authStateService;

            _privacyPolicyCommand = new DelegateCommand(
                () => _browserService.OpenUrl(url: _externalUrlsSource.GetPrivacyPolicyUrl()));

            _termsOfServiceCommand = new DelegateCommand(
                () => _browserService.OpenUrl(url: _externalUrlsSource.GetTermsOfServiceUrl()));

            // Users in the KL cohort go to the KL account-creation page, and every other cohort
            // falls through to the default page.
            _subscribeCommand = new DelegateCommand(
                () =>
                {
                    if (Cohort == Cohort.KL)
                    {
                        _browserService.OpenUrl(url: _externalUrlsSource.GetCreateAccountKlUrl());
                        return;
                    }

                    _browserService.OpenUrl(url: _externalUrlsSource.GetCreateAccountUrl());
                });
        }

        public IPresentationCommand SubscribeCommand => _subscribeCommand;

        public IPresentationCommand TermsOfServiceCommand => _termsOfServiceCommand;

        public IPresentationCommand PrivacyPolicyCommand => _privacyPolicyCommand;

        /// <summary>
        /// Dereferences AuthState and Subscription on each read, so it throws if either is null
        /// when a binding or command reads it.
        /// </summary>
        public Cohort Cohort => _authStateService.AuthState.Subscription.Cohort;

        public string PricePerYearText => string.Format(provider: CultureInfo.InvariantCulture,
            format: Resources.Paywall_Price_Text, arg0: _annuallyStandardPrice);

        public string SubscribeButtonText => string.Format(provider: CultureInfo.InvariantCulture,
            format: Resources.Paywall_Button_Text,
            arg0: Cohort == Cohort.KL ? _annuallyAuraKLPrice : _annuallyAuraPrice);

        /// <summary>
        /// The footer format gets three arguments: the cohort's annual price, the cohort's
        /// whole-number monthly price and the standard annual price.
        /// </summary>
        public string FooterText => string.Format(provider: CultureInfo.InvariantCulture,
            format: Resources.Paywall_Footer_Part1,
            arg0: Cohort == Cohort.KL ? _annuallyAuraKLPrice : _annuallyAuraPrice,
            arg1: Cohort == Cohort.KL ? _monthStandardKLPrice : _monthStandardPrice,
            arg2: _annuallyStandardPrice);

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // This subscription pairs with the removal in OnCleanup, so after cleanup the service
            // no longer delivers events to this view model.
            _authStateService.AuthStateChanged += OnAuthStateChanged;
        }

        protected override void OnCleanup()
        {
            base.OnCleanup();
            _authStateService.AuthStateChanged -= OnAuthStateChanged;
        }

        private void OnAuthStateChanged(object sender, ValueEventArgs<AuthStateChangedData> e)
        {
            // Cohort is announced on every notification, even when the cohort is unchanged,
            // because no earlier value is compared.
            RaisePropertyChanged(propertyName: nameof(Cohort));
        }
    }
}
