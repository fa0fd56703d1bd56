/*
 * Expiration paywall page with seven text properties, mostly price strings, plus back, privacy,
 * subscribe and terms commands and the expiration date. ExpirationDate is a DateTime without an
 * offset, unlike the DateTimeOffset stamps elsewhere, so its time zone depends on how the value
 * was produced.
 */
using System;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Av.Presentation.ViewModels.Paywall
{
    public interface IExpirationViewModel : INavigationPageViewModel
    {
        string PricePerYearText { get; }

        string SubscribeButtonText { get; }

        string FooterText { get; }

        string DiscountText { get; }

        string MonthlyPriceText { get; }

        string RegularPriceText { get; }

        string KlPriceText { get; }

        IPresentationCommand BackCommand { get; }

        IPresentationCommand PrivacyPolicyCommand { get; }

        IPresentationCommand SubscribeCommand { get; }

        IPresentationCommand TermsOfServiceCommand { get; }

        DateTime ExpirationDate { get; }
    }
}
