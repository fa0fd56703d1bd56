/*
 * Chooses the privacy policy, support FAQ and terms of service links for the current distribution
 * channel, using a channel flag supplied at construction.
 */
using System;
using Foundation.Annotations;
using Suite.Common;

namespace Suite.Installer.Bootstrapper.Services
{
    internal class ExternalUrlsSource : IExternalUrlsSource
    {
        private readonly DistributionChannelInfo _distributionChannelInfo;

        public ExternalUrlsSource(DistributionChannelInfo distributionChannelInfo)
        {
            Check.NotNull(distributionChannelInfo, nameof(distributionChannelInfo));

            // Only a null check is made here; the flag itself is read later, on each call.
            _distributionChannelInfo = distributionChannelInfo;
        }

        public Uri GetPrivacyPolicyUrl()
        {
            // Each getter passes the first-channel link first and the other link second, matching
            // SelectByChannel's parameter order.
            return SelectByChannel(ExternalLinks.Halo.PrivacyPolicy, ExternalLinks.EvteTec.PrivacyPolicy);
        }

        public Uri GetSupportFaqUrl()
        {
            return SelectByChannel(ExternalLinks.Halo.SupportFaq, ExternalLinks.EvteTec.SupportFaq);
        }

        public Uri GetTermsOfServiceUrl()
        {
            return SelectByChannel(ExternalLinks.Halo.TermsOfService, ExternalLinks.EvteTec.TermsOfService);
        }

        /// <summary>
        /// Only the IsHalo flag decides; every channel other than Halo gets the EvteTec link.
        /// </summary>
        private Uri SelectByChannel(Uri haloUrl, Uri auraUrl)
        {
            return _distributionChannelInfo.IsHalo
                ? haloUrl
                : auraUrl;
        }
    }
}
