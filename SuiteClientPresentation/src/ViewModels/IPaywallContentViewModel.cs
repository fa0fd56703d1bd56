/*
 * Paywall content: yearly price, subscribe button and footer text, the Cohort from
 * Foundation.Auth, and commands to subscribe or to open the terms of service and privacy policy.
 */
using Foundation.Auth;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;

namespace Suite.Client.Presentation.ViewModels
{
    public interface IPaywallContentViewModel : IViewModel
    {
        string PricePerYearText { get; }

        string SubscribeButtonText { get; }

        string FooterText { get; }

        Cohort Cohort { get; }

        IPresentationCommand SubscribeCommand { get; }

        IPresentationCommand TermsOfServiceCommand { get; }

        IPresentationCommand PrivacyPolicyCommand { get; }
    }
}
