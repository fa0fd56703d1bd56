using System;

namespace Suite.Installer.Bootstrapper.Services
{
    /// <summary>
    /// The web pages the installer links to.
    /// </summary>
    internal interface IExternalUrlsSource
    {
        Uri GetPrivacyPolicyUrl();

        Uri GetTermsOfServiceUrl();

        Uri GetSupportFaqUrl();
    }
}
