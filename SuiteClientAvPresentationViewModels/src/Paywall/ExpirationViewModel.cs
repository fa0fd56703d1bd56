/*
 * Backs the subscription-expiration paywall screen. Static pricing strings are computed once from
 * a fixed monthly USD price and a fixed yearly price, and the text properties insert them into
 * localized resource templates. Commands open the privacy, terms and account-creation pages in the
 * browser, show an info dialog with the subscription end date, or submit this view model back to
 * the workflow. The auth state is read live for the cohort and the dialog date, and once during
 * initialization to decide whether ExpirationDate is shown.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Auth;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using Suite.Client.Account;
using Suite.Client.Localization.Properties.Aura;
using Suite.Client.Presentation.ViewModels.Dialogs;
using Suite.Client.Presentation.Workflows;
using Suite.Common.Browser;

namespace Suite.Client.Av.Presentation.ViewModels.Paywall
{
    public class ExpirationViewModel : ViewModel, IExpirationViewModel
    {
        /// <summary>
        /// Monthly price that every derived yearly figure and the discount are built from.
        /// </summary>
        private static readonly double PriceOfProductInUsd = 2.99;

        /// <summary>
        /// Percent saved by paying twelve monthly prices instead of the fixed yearly price,
        /// truncated toward zero: 2.99 * 12 = 35.88, 35.88 / 199.99 ≈ 0.1794, 100 * (1 - 0.1794) ≈
        /// 82.06, which gives 82.
        /// </summary>
        private static readonly int Discount =
            (int) Math.Truncate(100.0 * (1.0 - (PriceOfProductInUsd * 12 / 199.99)));

        /// <summary>
        /// Invariant culture keeps the decimal separator a dot whatever the user's culture, and
        /// "#.##" keeps at most two decimals, so this is "199.99".
        /// </summary>
        private static readonly string KlPrice =
            string.Format(CultureInfo.InvariantCulture, "{0:#.##}", 199.99);

        /// <summary>
        /// Twelve monthly payments formatted the same way, giving "35.88".
        /// </summary>
        private static readonly string Price =
            string.Format(CultureInfo.InvariantCulture, "{0:#.##}", PriceOfProductInUsd * 12);

        private static readonly string MonthlyPrice =
            string.Format(CultureInfo.InvariantCulture, "{0:#.##}", PriceOfProductInUsd);

        private readonly IBrowserService browserService;
        private readonly IExternalUrlsSource externalUrlsSource;
        private readonly IWorkflowDataAcceptor workflowDataAcceptor;
        private readonly IMessageDialogService messageDialogService;
        private readonly IAuthStateService authStateService;

        /// <summary>
        /// Stays DateTime.MinValue unless OnInitialize finds a term end within the next ten days.
        /// </summary>
        private DateTime expirationDate;

        /// <summary>
        /// Each command is created once in the constructor and exposed through a read-only
        /// property.
        /// </summary>
        [UsedImplicitly] private readonly IPresentationCommand backCommand;
        [UsedImplicitly] private readonly IPresentationCommand subscribeCommand;
        [UsedImplicitly] private readonly IPresentationCommand infoCommand;
        [UsedImplicitly] private readonly IPresentationCommand termsOfServiceCommand;
        [UsedImplicitly] private readonly IPresentationCommand privacyPolicyCommand;

        public ExpirationViewModel(
            IAuthStateService authStateService, IExternalUrlsSource externalUrlsSource,
            IBrowserService browserService, IWorkflowDataAcceptor workflowDataAcceptor,
            IMessageDialogService messageDialogService)
        {
            Check.NotNull(authStateService, nameof(authStateService));
            Check.NotNull(browserService, nameof(browserService));
            Check.NotNull(externalUrlsSource, nameof(externalUrlsSource));
            Check.NotNull(workflowDataAcceptor, nameof(workflowDataAcceptor));
            Check.NotNull(messageDialogService, nameof(messageDialogService));

            this.browserService = browserService;
            this.externalUrlsSource = externalUrlsSource;
            this.workflowDataAcceptor = workflowDataAcceptor;
            this.messageDialogService = messageDialogService;
            this.authStateService = authStateService;

            // Back does not navigate itself; it hands this view model to the workflow, which
            // decides the next step.
            backCommand = new AsyncCommand(BackAsync);
            privacyPolicyCommand = new DelegateCommand(() => browserService.OpenUrl(externalUrlsSource.GetPrivacyPolicyUrl()));
            termsOfServiceCommand = new DelegateCommand(() => browserService.OpenUrl(externalUrlsSource.GetTermsOfServiceUrl()));
            subscribeCommand = new DelegateCommand(() => browserService.OpenUrl(externalUrlsSource.GetCreateAccountKlUrl()));
            // The dialog reads the term end when the command runs, not at construction. A missing
            // end falls back to DateTime.MinValue, and the date is shown in local time in the
            // invariant "g" short date-time pattern.
            infoCommand = new DelegateCommand(() =>
                this.messageDialogService.ShowDialog(
                    Resources.ExpirationInfoDialog_Title,
                    string.Format(CultureInfo.CurrentCulture, Resources.ExpirationInfoDialog_Message, (authStateService.AuthState.Subscription.SubscriptionTermEnd ?? DateTime.MinValue).ToLocalTime().ToString("g", CultureInfo.InvariantCulture)),
                    "expiration-dialog",
                    new CustomDialogButtonParameters(Resources.ExpirationInfoDialog_Button, "ok-button")));
        }

        public IPresentationCommand BackCommand => backCommand;
        public IPresentationCommand SubscribeCommand => subscribeCommand;
        public IPresentationCommand InfoCommand => infoCommand;
        public IPresentationCommand TermsOfServiceCommand => termsOfServiceCommand;
        public IPresentationCommand PrivacyPolicyCommand => privacyPolicyCommand;

        /// <summary>
        /// Read from the current auth state on each access, so it reflects the latest subscription.
        /// </summary>
        public Cohort Cohort => authStateService.AuthState.Subscription.Cohort;

        public DateTime ExpirationDate
        {
            get => expirationDate;
            set => SetProperty(ref expirationDate, value);
        }

        public string PricePerYearText =>
            string.Format(CultureInfo.InvariantCulture, Resources.Paywall_Price_Text, KlPrice);

        public string SubscribeButtonText =>
            string.Format(CultureInfo.InvariantCulture, Resources.Paywall_Button_Text,
                Price);

        /// <summary>
        /// The footer template receives the yearly-equivalent price, the discount percent and the
        /// fixed yearly price as arguments 0, 1 and 2.
        /// </summary>
        public string FooterText =>
            string.Format(CultureInfo.InvariantCulture, Resources.Paywall_Footer_Part1,
                Price, Discount, KlPrice);

        public string DiscountText =>
            string.Format(CultureInfo.InvariantCulture, Resources.ExpirationView_Line2,
                Discount);

        public string MonthlyPriceText =>
            string.Format(CultureInfo.InvariantCulture, Resources.ExpirationView_Line3,
                MonthlyPrice);

        public string RegularPriceText =>
            string.Format(CultureInfo.InvariantCulture, Resources.ExpirationView_Line4,
                KlPrice);

        public string KlPriceText =>
            string.Format(CultureInfo.InvariantCulture, Resources.ExpirationView_Line5,
                Price);

        private async Task BackAsync()
        {
            // ConfigureAwait(false) lets the method finish off the captured context; nothing after
            // the await touches UI state.
            await workflowDataAcceptor.SubmitAsync(WorkflowData.From(this)).ConfigureAwait(false);
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // Reset first so a re-initialization cannot keep a date from an earlier subscription
            // state.
            ExpirationDate = DateTime.MinValue;

            // The term end is shown only if it lies strictly between now and ten days ahead, for
            // example 3 days ahead is shown but 12 days ahead or a past date is not. Subtracting
            // UtcNow ignores DateTime.Kind, so the term end is treated as UTC.
            if (authStateService.AuthState.Subscription.SubscriptionTermEnd != null &&
                authStateService.AuthState.Subscription.SubscriptionTermEnd - DateTime.UtcNow > TimeSpan.Zero &&
                authStateService.AuthState.Subscription.SubscriptionTermEnd - DateTime.UtcNow < TimeSpan.FromDays(10))
            {
                ExpirationDate = authStateService.AuthState.Subscription.SubscriptionTermEnd ?? DateTime.MinValue;
            }
        }

        /// <summary>
        /// Only forwards to the base cleanup.
        /// </summary>
        protected override void OnCleanup() => base.OnCleanup();
    }
}
