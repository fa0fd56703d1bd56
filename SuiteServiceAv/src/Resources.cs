using Foundation.Common;

namespace Suite.Service.Av;

/// <summary>
/// The antivirus plugin's names and texts.
/// </summary>
internal static class Resources
{
    public static class EventSources
    {
        /// <summary>
        /// The source the plugin's tracked web requests are logged under.
        /// </summary>
        public const string Antivirus = "antivirus";
    }

    public static class ValueProviderKeys
    {
        /// <summary>
        /// The active account's access token.
        /// </summary>
        public const string AuthToken = Suite.Service.Account.Auth.Definitions.AuthTokenValue;
    }

    public static class SR
    {
        public const string FeedbackReportExceptionMessage = "The false positive report could not be sent.";
    }
}

/// <summary>
/// Names of the operations the plugin's faults report.
/// </summary>
internal static class Strings
{
    public const string InvalidOperationExceptionWith1Parameters = "Invalid operation";
}
