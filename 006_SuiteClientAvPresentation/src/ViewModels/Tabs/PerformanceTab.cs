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
        ScanHistory
    }
}
