namespace Suite.Client.Av.Presentation.ViewModels.Tabs
{
    /// <summary>
    /// Enum storing the every single possible tab inside the performance tab.
    /// </summary>
    public enum PerformanceTab
    {
        /// <summary>
        /// The total cleaner tab.
        /// </summary>
        TotalCleaner,

        /// <summary>
        /// The scan report tab.
        /// </summary>
        ScanReport,

        /// <summary>
        /// The scan history tab.
        /// </summary>
        ScanHistory,

        /// <summary>
        /// The scan report tab, as the dashboard and report preview name it.
        /// </summary>
        Scans = ScanReport,

        /// <summary>
        /// The scan report tab, as the report preview names it.
        /// </summary>
        Report = ScanReport,

        /// <summary>
        /// The scan history tab, as the dashboard names it.
        /// </summary>
        Monitoring = ScanHistory,

        /// <summary>
        /// The tab opened when the total cleaner is not offered: the scan report, first of the
        /// remaining tabs.
        /// </summary>
        AutoCleaner = ScanReport
    }
}
