using System;

namespace Suite.Common
{
	/// <summary>
	/// Contains uris of external web dashboards that are ready for users to use.
	/// </summary>
	internal static class ExternalLinks
	{
		/// <summary>
		/// Contains uris of external EvteTec web dashboards that are ready for users to use.
		/// </summary>
		internal static class EvteTec
		{
			/// <summary>
			/// Create account kl page.
			/// </summary>
			public static Uri CreateAccountKl { get; } = new Uri(ProtectionHelper.DecryptString(11068));
			/// <summary>
			/// Create account page.
			/// </summary>
			public static Uri CreateAccount { get; } = new Uri(ProtectionHelper.DecryptString(11140));
			/// <summary>
			/// PrivacyPolicy page.
			/// </summary>
			public static Uri PrivacyPolicy { get; } = new Uri(ProtectionHelper.DecryptString(11208));
			/// <summary>
			/// Terms of service page.
			/// </summary>
			public static Uri TermsOfService { get; } = new Uri(ProtectionHelper.DecryptString(11306));
			/// <summary>
			/// Account management landing page.
			/// </summary>
			public static Uri AccountManagement { get; } = new Uri(ProtectionHelper.DecryptString(11408));
			/// <summary>
			/// Account members page.
			/// </summary>
			public static Uri AccountMembers { get; } = new Uri(ProtectionHelper.DecryptString(11408));
			/// <summary>
			/// Family page.
			/// </summary>
			public static Uri Family { get; } = new Uri(ProtectionHelper.DecryptString(11408));
			/// <summary>
			/// Device details page.
			/// </summary>
			public static Uri AccountDevicesManagement { get; } = new Uri(ProtectionHelper.DecryptString(11408));
			/// <summary>
			/// Forgot password page.
			/// </summary>
			public static Uri ForgotPassword { get; } = new Uri(ProtectionHelper.DecryptString(11408));
			/// <summary>
			/// SupportFaq page.
			/// </summary>
			public static Uri SupportFaq { get; } = new Uri(ProtectionHelper.DecryptString(11408));
			/// <summary>
			/// ContactSupport page.
			/// </summary>
			public static Uri ContactSupport { get; } = new Uri(ProtectionHelper.DecryptString(11462));
			/// <summary>
			/// HelpCenter page.
			/// </summary>
			public static Uri HelpCenter { get; } = new Uri(ProtectionHelper.DecryptString(11576));
			/// <summary>
			/// Resubscribe page.
			/// </summary>
			public static Uri Resubscribe { get; } = new Uri(ProtectionHelper.DecryptString(11408));
			/// <summary>
			/// Threat information page.
			/// </summary>
			public static Uri ThreatInformation { get; } = new Uri(ProtectionHelper.DecryptString(11408));
			/// <summary>
			/// Upgrade plan page.
			/// </summary>
			public static Uri UpgradePlan { get; } = new Uri(ProtectionHelper.DecryptString(11408));
			/// <summary>
			/// Total cleaner page.
			/// </summary>
			public static Uri TotalCleaner { get; } = new Uri(ProtectionHelper.DecryptString(11664));
			/// <summary>
			/// Total Cleaner help page.
			/// </summary>
			public static Uri TotalCleanerHelp { get; } = new Uri(ProtectionHelper.DecryptString(11760));
		}
		/// <summary>
		/// Contains uris of external Dravofen web dashboards that are ready for users to use.
		/// </summary>
		internal static class DalroRex
		{
			/// <summary>
			/// Create account page.
			/// </summary>
			public static Uri CreateAccount { get; } = new Uri(ProtectionHelper.DecryptString(11898));
			/// <summary>
			/// PrivacyPolicy page.
			/// </summary>
			public static Uri PrivacyPolicy { get; } = new Uri(ProtectionHelper.DecryptString(11972));
			/// <summary>
			/// Terms of service page.
			/// </summary>
			public static Uri TermsOfService { get; } = new Uri(ProtectionHelper.DecryptString(12050));
			/// <summary>
			/// Account management landing page.
			/// </summary>
			public static Uri AccountManagement { get; } = new Uri(ProtectionHelper.DecryptString(12150));
			/// <summary>
			/// Account members page.
			/// </summary>
			public static Uri AccountMembers { get; } = new Uri(ProtectionHelper.DecryptString(12244));
			/// <summary>
			/// Family page.
			/// </summary>
			public static Uri Family { get; } = new Uri(ProtectionHelper.DecryptString(12336));
			/// <summary>
			/// Device details page.
			/// </summary>
			public static Uri AccountDevicesManagement { get; } = new Uri(ProtectionHelper.DecryptString(12410));
			/// <summary>
			/// Forgot password page.
			/// </summary>
			public static Uri ForgotPassword { get; } = new Uri(ProtectionHelper.DecryptString(12502));
			/// <summary>
			/// SupportFaq page.
			/// </summary>
			public static Uri SupportFaq { get; } = new Uri(ProtectionHelper.DecryptString(12594));
			/// <summary>
			/// Resubscribe page.
			/// </summary>
			public static Uri Resubscribe { get; } = new Uri(ProtectionHelper.DecryptString(12664));
			/// <summary>
			/// Threat information page.
			/// </summary>
			public static Uri ThreatInformation { get; } = new Uri(ProtectionHelper.DecryptString(12726));
			/// <summary>
			/// Upgrade plan page.
			/// </summary>
			public static Uri UpgradePlan { get; } = new Uri(ProtectionHelper.DecryptString(11898));
		}
		/// <summary>
		/// Contains uris of external Halo web dashboards that are ready for users to use.
		/// </summary>
		internal static class Halo
		{
			/// <summary>
			/// Create account page.
			/// </summary>
			public static Uri CreateAccount { get; } = new Uri(ProtectionHelper.DecryptString(12814));
			/// <summary>
			/// PrivacyPolicy page.
			/// </summary>
			public static Uri PrivacyPolicy { get; } = new Uri(ProtectionHelper.DecryptString(11972));
			/// <summary>
			/// Terms of service page.
			/// </summary>
			public static Uri TermsOfService { get; } = new Uri(ProtectionHelper.DecryptString(12898));
			/// <summary>
			/// Account management landing page.
			/// </summary>
			public static Uri AccountManagement { get; } = new Uri(ProtectionHelper.DecryptString(12972));
			/// <summary>
			/// Account members page.
			/// </summary>
			public static Uri AccountMembers { get; } = new Uri(ProtectionHelper.DecryptString(13038));
			/// <summary>
			/// Account devices management page.
			/// </summary>
			public static Uri AccountDevicesManagement { get; } = new Uri(ProtectionHelper.DecryptString(12972));
			/// <summary>
			/// Family page.
			/// </summary>
			public static Uri Family { get; } = new Uri(ProtectionHelper.DecryptString(13116));
			/// <summary>
			/// Forgot password page.
			/// </summary>
			public static Uri ForgotPassword { get; } = new Uri(ProtectionHelper.DecryptString(12814));
			/// <summary>
			/// SupportFaq page.
			/// </summary>
			public static Uri SupportFaq { get; } = new Uri(ProtectionHelper.DecryptString(13176));
			/// <summary>
			/// Resubscribe page.
			/// </summary>
			public static Uri Resubscribe { get; } = new Uri(ProtectionHelper.DecryptString(13252));
			/// <summary>
			/// Threat information page.
			/// </summary>
			public static Uri ThreatInformation { get; } = new Uri(ProtectionHelper.DecryptString(12726));
			/// <summary>
			/// Upgrade plan page.
			/// </summary>
			public static Uri UpgradePlan { get; } = new Uri(ProtectionHelper.DecryptString(13354));
		}
		internal static class Lumen
		{
			/// <summary>
			/// SupportFaq page.
			/// </summary>
			public static Uri SupportFaq { get; } = new Uri(ProtectionHelper.DecryptString(13414));
		}
	}
}
