/*
 * About page data built on INavigationPageViewModel: the app version as System.Version, virus
 * signature and antivirus engine text, and commands for privacy policy, terms of service and
 * diagnostics.
 */
using Foundation.Sdk.Presentation.ViewModels.Commands;

namespace Suite.Client.Presentation.ViewModels
{
    public interface IAboutViewModel : INavigationPageViewModel
    {
        System.Version AppVersion { get; }

        string VirusSignatures { get; }

        string AntivirusEngine { get; }

        IPresentationCommand PrivacyPolicyCommand { get; }

        IPresentationCommand TermsOfServiceCommand { get; }

        IPresentationCommand DiagnosticCommand { get; }
    }
}
