namespace Suite.Client.Av.Properties
{
    /// <summary>
    /// The antivirus client's notification texts.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Shown to non-premium accounts, after which the requested batch is dropped.
        /// </summary>
        public static string PremiumMessage35 => "Scanning from the menu needs an active subscription.";

        public static string PremiumMessage21 => "A scan is already running; the items will be scanned when it ends.";
    }
}
