/*
 * Wraps another link source and hands back its links. Three links, the KL create-account link and
 * both TotalCleaner links, are forwarded directly. The other thirteen also go through
 * ValidateBrandDependantMicrosoftUrl together with a DalroRex link. BrowserComponent registers
 * this class as the decorator over ExternalUrlsSource.
 */
using System;

using Foundation.Annotations;

namespace Suite.Common.Browser
{
    /// <summary>
    /// Decorator over the registered IExternalUrlsSource. Most links pass through
    /// ValidateBrandDependantMicrosoftUrl, paired with the matching DalroRex link.
    /// </summary>
    internal sealed class BrandDependantExternalUrlsSource : IExternalUrlsSource
    {
        /// <summary>
        /// The wrapped source. Each public method calls it once per call, and under
        /// BrowserComponent's registration it is ExternalUrlsSource.
        /// </summary>
        private readonly IExternalUrlsSource _externalUrlsSource;

        public BrandDependantExternalUrlsSource(IExternalUrlsSource externalUrlsSource)
        {
            Check.NotNull(externalUrlsSource, nameof(externalUrlsSource));

            _externalUrlsSource = externalUrlsSource;
        }

        /// <summary>
        /// Forwarded with no DalroRex pairing, like the two TotalCleaner links below.
        /// </summary>
        public Uri GetCreateAccountKlUrl() => _externalUrlsSource.GetCreateAccountKlUrl();

        /// <summary>
        /// The inner link is computed first and then passed with its DalroRex counterpart. For
        /// example, on the Halo channel the inner source returns the Halo create-account link, and
        /// that is the result here.
        /// </summary>
        public Uri GetCreateAccountUrl() => ValidateBrandDependantMicrosoftUrl(_externalUrlsSource.GetCreateAccountUrl(), ExternalLinks.DalroRex.CreateAccount);

        public Uri GetPrivacyPolicyUrl() => ValidateBrandDependantMicrosoftUrl(_externalUrlsSource.GetPrivacyPolicyUrl(), ExternalLinks.DalroRex.PrivacyPolicy);

        public Uri GetTermsOfServiceUrl() => ValidateBrandDependantMicrosoftUrl(_externalUrlsSource.GetTermsOfServiceUrl(), ExternalLinks.DalroRex.TermsOfService);

        public Uri GetAccountManagementUrl() => ValidateBrandDependantMicrosoftUrl(_externalUrlsSource.GetAccountManagementUrl(), ExternalLinks.DalroRex.AccountManagement);

        public Uri GetAccountMembersUrl() => ValidateBrandDependantMicrosoftUrl(_externalUrlsSource.GetAccountMembersUrl(), ExternalLinks.DalroRex.AccountMembers);

        public Uri GetFamilyUrl() => ValidateBrandDependantMicrosoftUrl(_externalUrlsSource.GetFamilyUrl(), ExternalLinks.DalroRex.Family);

        public Uri GetContactSupportUrl() => ValidateBrandDependantMicrosoftUrl(_externalUrlsSource.GetContactSupportUrl(), ExternalLinks.DalroRex.SupportFaq);

        /// <summary>
        /// Help center and contact support are paired with the DalroRex SupportFaq link, like
        /// GetSupportFaqUrl.
        /// </summary>
        public Uri GetHelpCenterUrl() => ValidateBrandDependantMicrosoftUrl(_externalUrlsSource.GetHelpCenterUrl(), ExternalLinks.DalroRex.SupportFaq);

        public Uri GetAccountDevicesManagementUrl() => ValidateBrandDependantMicrosoftUrl(_externalUrlsSource.GetAccountDevicesManagementUrl(), ExternalLinks.DalroRex.AccountDevicesManagement);

        public Uri GetForgotPasswordUrl() => ValidateBrandDependantMicrosoftUrl(_externalUrlsSource.GetForgotPasswordUrl(), ExternalLinks.DalroRex.ForgotPassword);

        /// <summary>
        /// With the Lumen partner, the inner source returns the Lumen FAQ link, and callers get
        /// that same link here.
        /// </summary>
        public Uri GetSupportFaqUrl() => ValidateBrandDependantMicrosoftUrl(_externalUrlsSource.GetSupportFaqUrl(), ExternalLinks.DalroRex.SupportFaq);

        public Uri GetResubscribeUrl() => ValidateBrandDependantMicrosoftUrl(_externalUrlsSource.GetResubscribeUrl(), ExternalLinks.DalroRex.Resubscribe);

        /// <summary>
        /// threatName reaches only the inner source, which builds the query string. The DalroRex
        /// ThreatInformation link is passed without a name.
        /// </summary>
        public Uri GetThreatInformationUrl(string threatName) => ValidateBrandDependantMicrosoftUrl(_externalUrlsSource.GetThreatInformationUrl(threatName), ExternalLinks.DalroRex.ThreatInformation);

        public Uri GetUpgradePlanUrl() => ValidateBrandDependantMicrosoftUrl(_externalUrlsSource.GetUpgradePlanUrl(), ExternalLinks.DalroRex.UpgradePlan);

        /// <summary>
        /// Both TotalCleaner links skip the helper and come straight from the inner source.
        /// </summary>
        public Uri GetTotalCleanerUrl() => _externalUrlsSource.GetTotalCleanerUrl();

        public Uri GetTotalCleanerHelpUrl() => _externalUrlsSource.GetTotalCleanerHelpUrl();

        /// <summary>
        /// Returns url exactly as the inner source produced it, whatever dalroRexUrl holds.
        /// </summary>
        private static Uri ValidateBrandDependantMicrosoftUrl(Uri url, Uri dalroRexUrl)
        {
            return url;
        }
    }
}
