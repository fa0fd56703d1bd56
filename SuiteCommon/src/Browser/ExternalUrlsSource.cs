/*
 * Chooses the public links the suite shows, most of them by distribution channel through
 * BrandDependentUrl. Three links are the EvteTec ones whatever the channel. The support FAQ link
 * checks the partner first, so Lumen gets its own link before the channel is considered.
 */
using System;

using Foundation.Annotations;
using Suite.Common.Account;

namespace Suite.Common.Browser
{
    /// <summary>
    /// Picks each link by distribution channel: the Halo channel gets the Halo link, and every
    /// other channel gets EvteTec.
    /// </summary>
    internal sealed class ExternalUrlsSource : IExternalUrlsSource
    {
        /// <summary>
        /// Read on every BrandDependentUrl call, and nothing is cached.
        /// </summary>
        private readonly IDistributionChannelInfo _distributionChannelInfo;
        /// <summary>
        /// Used only by GetSupportFaqUrl.
        /// </summary>
        private readonly IPartnerInfoService _partnerInfoService;

        public ExternalUrlsSource(IDistributionChannelInfo distributionChannelInfo, IPartnerInfoService partnerInfoService)
        {
            Check.NotNull(distributionChannelInfo, nameof(distributionChannelInfo));
            Check.NotNull(partnerInfoService, nameof(partnerInfoService));

            _distributionChannelInfo = distributionChannelInfo;
            _partnerInfoService = partnerInfoService;
        }

        /// <summary>
        /// A fixed EvteTec link with no Halo counterpart; the two TotalCleaner links below work the
        /// same way.
        /// </summary>
        public Uri GetCreateAccountKlUrl() => ExternalLinks.EvteTec.CreateAccountKl;

        public Uri GetCreateAccountUrl() => BrandDependentUrl(ExternalLinks.Halo.CreateAccount, ExternalLinks.EvteTec.CreateAccount);

        public Uri GetPrivacyPolicyUrl() => BrandDependentUrl(ExternalLinks.Halo.PrivacyPolicy, ExternalLinks.EvteTec.PrivacyPolicy);

        public Uri GetTermsOfServiceUrl() => BrandDependentUrl(ExternalLinks.Halo.TermsOfService, ExternalLinks.EvteTec.TermsOfService);

        public Uri GetAccountManagementUrl() => BrandDependentUrl(ExternalLinks.Halo.AccountManagement, ExternalLinks.EvteTec.AccountManagement);

        public Uri GetAccountMembersUrl() => BrandDependentUrl(ExternalLinks.Halo.AccountMembers, ExternalLinks.EvteTec.AccountMembers);

        public Uri GetFamilyUrl() => BrandDependentUrl(ExternalLinks.Halo.Family, ExternalLinks.EvteTec.Family);

        /// <summary>
        /// On Halo, contact support and help center both resolve to the Halo SupportFaq link, while
        /// EvteTec has separate ContactSupport and HelpCenter links.
        /// </summary>
        public Uri GetContactSupportUrl() => BrandDependentUrl(ExternalLinks.Halo.SupportFaq, ExternalLinks.EvteTec.ContactSupport);

        public Uri GetHelpCenterUrl() => BrandDependentUrl(ExternalLinks.Halo.SupportFaq, ExternalLinks.EvteTec.HelpCenter);

        public Uri GetAccountDevicesManagementUrl() => BrandDependentUrl(ExternalLinks.Halo.AccountDevicesManagement, ExternalLinks.EvteTec.AccountDevicesManagement);
    
        public Uri GetForgotPasswordUrl() => BrandDependentUrl(ExternalLinks.Halo.ForgotPassword, ExternalLinks.EvteTec.ForgotPassword);

        public Uri GetSupportFaqUrl()
        {
            // The partner check comes first, so a Lumen partner gets the Lumen FAQ link even on
            // the Halo channel.
            if (_partnerInfoService.Partner == SuitePartner.Lumen)
            {
                return ExternalLinks.Lumen.SupportFaq;
            }

            return BrandDependentUrl(ExternalLinks.Halo.SupportFaq, ExternalLinks.EvteTec.SupportFaq);
        }

        public Uri GetResubscribeUrl() => BrandDependentUrl(ExternalLinks.Halo.Resubscribe, ExternalLinks.EvteTec.Resubscribe);

        /// <summary>
        /// The relative reference holds only a query, so it keeps the base path and replaces any
        /// query the base had. For example, threatName Foo turns path /threats into
        /// /threats?name=Foo, and a null threatName gives ?name= with no value.
        /// </summary>
        public Uri GetThreatInformationUrl(string threatName) => new Uri(BrandDependentUrl(ExternalLinks.Halo.ThreatInformation, ExternalLinks.EvteTec.ThreatInformation), "?name=" + threatName);

        public Uri GetUpgradePlanUrl() => BrandDependentUrl(ExternalLinks.Halo.UpgradePlan, ExternalLinks.EvteTec.UpgradePlan);

        public Uri GetTotalCleanerUrl() => ExternalLinks.EvteTec.TotalCleaner;

        public Uri GetTotalCleanerHelpUrl() => ExternalLinks.EvteTec.TotalCleanerHelp;

        /// <summary>
        /// A channel other than Halo, including any added later, falls through to the EvteTec
        /// link.
        /// </summary>
        private Uri BrandDependentUrl(Uri halo, Uri evteTec)
        {
            // The test is exact equality with Halo. For example, on the Halo channel GetFamilyUrl
            // returns Halo.Family, and on any other value it returns EvteTec.Family.
            return _distributionChannelInfo.DistributionChannel == SuiteDistributionChannel.Halo ? halo : evteTec;
        }
    }
}
