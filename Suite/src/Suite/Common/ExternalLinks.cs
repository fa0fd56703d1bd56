using System;

namespace Suite.Common
{
    /// <summary>
    /// Each nested class holds the links for one product edition. Editions that share a page
    /// forward to EvteTec instead of repeating the address, so changing a EvteTec link also
    /// changes every edition that forwards to it.
    /// </summary>
    internal static class ExternalLinks
    {
        /// <summary>
        /// The Uri values are built once, when the class is first used. An address that does not
        /// parse throws a TypeInitializationException there, and every later access to this class
        /// fails too.
        /// </summary>
        internal static class EvteTec
        {
            /// <summary>
            /// The Kl variant points to a different host than CreateAccount. Halo forwards only to
            /// CreateAccount, not to this one.
            /// </summary>
            public static Uri CreateAccountKl { get; } = new Uri("https://go.daldario.com/BookingKiosk");
            public static Uri CreateAccount { get; } = new Uri("https://evtetec.io/signin?state=sign-up");
            public static Uri PrivacyPolicy { get; } = new Uri("https://k-security-network.io/en/home-privacypolicy/");
            public static Uri TermsOfService { get; } = new Uri("https://k-security-network.io/en/home-termsofservice/");
            public static Uri AccountManagement { get; } = new Uri("https://evtetec.io");
            public static Uri AccountMembers { get; } = new Uri("https://evtetec.io/settings/members");
            public static Uri Family { get; } = new Uri("https://selfservice.daldario.com/?activeTabName=family");
            public static Uri AccountDevicesManagement { get; } = new Uri("https://evtetec.io/devices");
            public static Uri ForgotPassword { get; } = new Uri("https://evtetec.io/forgot");
            public static Uri SupportFaq { get; } = new Uri("https://support.k-security-network.io/hc");
            public static Uri ContactSupport { get; } = new Uri("https://support.k-security-network.io/hc/requests/new");
            public static Uri HelpCenter { get; } = new Uri("https://support.k-security-network.io/hc/articles/17018548161042");
            public static Uri Resubscribe { get; } = new Uri("https://k-security-network.io/en/order/");
            public static Uri ThreatInformation { get; } = new Uri("https://support.k-security-network.io/hc/articles/21242757881746-Threat-Details-in-K-Security");
            public static Uri UpgradePlan { get; } = new Uri("https://k-security-network.io");
            public static Uri TotalCleaner { get; } = new Uri("https://kas.pr/totalCleaner-u");
            public static Uri TotalCleanerHelp { get; } = new Uri("https://support.k-security-network.io/hc/articles/25322564402834-Total-Cleaner-in-Daldario-Plus-How-it-works-and-its-main-benefits");
        }

        internal static class DalroRex
        {
            /// <summary>
            /// This holds its own copy of the EvteTec sign-up address instead of forwarding to it,
            /// so the two must be kept in step by hand.
            /// </summary>
            public static Uri CreateAccount { get; } = new Uri("https://evtetec.io/signin?state=sign-up");
            public static Uri PrivacyPolicy { get { return EvteTec.PrivacyPolicy; } }
            public static Uri TermsOfService { get { return EvteTec.TermsOfService; } }
            public static Uri AccountManagement { get; } = new Uri("https://dravofen.account.daldario.com/account/suite");
            public static Uri AccountMembers { get; } = new Uri("https://evtetec.io/settings/members");
            public static Uri Family { get; } = new Uri("https://static.k-security-network.io/signature/static/signature/en-US/kavms_3d-v1/en-US/index.html#36");
            public static Uri AccountDevicesManagement { get; } = new Uri("https://account.daldario.com/Subscription/Management/Devices");
            public static Uri ForgotPassword { get { return EvteTec.ForgotPassword; } }
            /// <summary>
            /// This address has a trailing slash that EvteTec.SupportFaq lacks, so the two Uri
            /// values are not equal.
            /// </summary>
            public static Uri SupportFaq { get; } = new Uri("https://support.k-security-network.io/hc/");
            public static Uri Resubscribe { get { return EvteTec.Resubscribe; } }
            public static Uri ThreatInformation { get ; } = new Uri("https://www.daldario.com/virus-encyclopedia");
            public static Uri UpgradePlan { get; } = new Uri("https://k-security-network.io");
        }

        /// <summary>
        /// Apart from SupportFaq and UpgradePlan, every link here forwards to EvteTec and follows
        /// any change made there.
        /// </summary>
        internal static class Halo
        {
            public static Uri CreateAccount { get { return EvteTec.CreateAccount; } }
            public static Uri PrivacyPolicy { get { return EvteTec.PrivacyPolicy; } }
            public static Uri TermsOfService { get { return EvteTec.TermsOfService; } }
            public static Uri AccountManagement { get { return EvteTec.AccountManagement; } }
            public static Uri AccountDevicesManagement { get { return EvteTec.AccountDevicesManagement; } }
            public static Uri AccountMembers { get { return EvteTec.AccountMembers; } }
            public static Uri Family { get { return EvteTec.Family; } }
            public static Uri ForgotPassword { get { return EvteTec.ForgotPassword; } }
            public static Uri SupportFaq { get; } = new Uri("https://support.k-security-network.io/hc/en-us/categories/4401842063378-Daldario-Secure-Connection");
            public static Uri Resubscribe { get { return EvteTec.Resubscribe; } }
            public static Uri ThreatInformation { get { return EvteTec.ThreatInformation; } }
            public static Uri UpgradePlan { get; } = new Uri("https://k-security-network.io");
        }

        /// <summary>
        /// Only SupportFaq is defined for this edition.
        /// </summary>
        internal static class Lumen
        {
            public static Uri SupportFaq { get; } = new Uri("https://support.k-security-network.io/hc/");
        }
    }
}
