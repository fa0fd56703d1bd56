namespace Suite.Client.Av.Presentation
{
    /// <summary>
    /// Scan status texts: each format takes the reason text.
    /// </summary>
    internal static class AV_Resources
    {
        public static string Scanning_AutomaticReason => "Scheduled scan";

        public static string Scanning_ManualReason => "Scan";

        /// <summary>
        /// Takes Scanning_AutomaticReason or Scanning_ManualReason, giving for example "Scheduled
        /// scan in progress".
        /// </summary>
        public static string Scanning_HeaderFormat => "{0} in progress";

        public static string Scanning_HeaderFormat_Paused => "{0} paused";

        public static string BannerReason_Schedule => "A scheduled scan";

        public static string BannerReason_Scanning => "A scan";

        /// <summary>
        /// Takes a BannerReason text, giving for example "A scan is running".
        /// </summary>
        public static string BannerHeader => "{0} is running";

        public static string BannerHeader_Paused => "{0} is paused";
    }
}
