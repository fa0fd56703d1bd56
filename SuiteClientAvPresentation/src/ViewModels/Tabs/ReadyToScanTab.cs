namespace Suite.Client.Av.Presentation.ViewModels.Tabs
{
    /// <summary>
    /// Enum storing the observable collection of every possible tabs within the ready to scan tabs.
    /// </summary>
    public enum ReadyToScanTab
    {
        /// <summary>
        /// The quick scan sub view model tab.
        /// </summary>
        QuickScan,

        /// <summary>
        /// The full scan sub view model tab.
        /// </summary>
        FullScan,

        /// <summary>
        /// The schedule scan sub view model tab.
        /// </summary>
        ScheduleScan,

        /// <summary>
        /// The usb manager sub view model tab.
        /// </summary>
        UsbManager
    }
}
