using Foundation.Sdk.Presentation.ViewModels.Navigation;

namespace Suite.Client.Av.Presentation
{
    /// <summary>
    /// Regions that antivirus screens host inside their own pages.
    /// </summary>
    public static class AvNavigationRegions
    {
        /// <summary>
        /// The scan host's region, where the scan workflow shows progress and results.
        /// </summary>
        public static readonly Region Scan = new Region("AvScan");
    }
}
