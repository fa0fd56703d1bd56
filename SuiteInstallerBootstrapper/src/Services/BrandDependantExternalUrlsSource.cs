/*
 * Decorates another IExternalUrlsSource, which the constructor requires to be non-null. The three
 * getters differ only in which pair of links they hand to SelectByBrand, so the choice between
 * links is made in that one method.
 */
using Foundation.Annotations;
using Foundation.Installer.Common;
using Foundation.Installer.Common.Logging;
using System;
using static Suite.Common.ExternalLinks;

namespace Suite.Installer.Bootstrapper.Services
{
    /// <summary>
    /// Wraps another IExternalUrlsSource. Each getter asks the wrapped source for its link and
    /// passes it to SelectByBrand together with the matching DalroRex link.
    /// </summary>
    internal sealed class BrandDependantExternalUrlsSource : IExternalUrlsSource
    {
        private readonly IExternalUrlsSource _externalUrlsSource;

        public BrandDependantExternalUrlsSource(IExternalUrlsSource externalUrlsSource)
        {
            Check.NotNull(externalUrlsSource, nameof(externalUrlsSource));
            _externalUrlsSource = externalUrlsSource;
        }

        public Uri GetPrivacyPolicyUrl()
        {
            // The wrapped source is called on every request; nothing is cached.
            return SelectByBrand(_externalUrlsSource.GetPrivacyPolicyUrl(), DalroRex.PrivacyPolicy);
        }

        public Uri GetTermsOfServiceUrl()
        {
            return SelectByBrand(_externalUrlsSource.GetTermsOfServiceUrl(), DalroRex.TermsOfService);
        }

        public Uri GetSupportFaqUrl()
        {
            return SelectByBrand(_externalUrlsSource.GetSupportFaqUrl(), DalroRex.SupportFaq);
        }
        
        /// <summary>
        /// Returns auraUrl as given, so each getter yields exactly what the wrapped source
        /// returned, null included.
        /// </summary>
        private static Uri SelectByBrand(Uri auraUrl, Uri dravofenUrl)
        {
            Uri result = auraUrl;

            return result;
        }
    }
}
