namespace Suite.Client.Av.Presentation.ViewModels.Usb
{
    /// <summary>
    /// The usb action results.
    /// </summary>
    internal enum USBAction
    {
        /// <summary>
        /// No usb action selected.
        /// </summary>
        None,

        /// <summary>
        /// Autoscan usb action selected.
        /// </summary>
        AutoScan,

        /// <summary>
        /// Whitelist usb action selected.
        /// </summary>
        Whitelist
    }
}
