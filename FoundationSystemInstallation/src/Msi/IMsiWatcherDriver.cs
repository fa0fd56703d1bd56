namespace Foundation.SystemInstallation.Msi
{
    using System;

    /// <summary>
    /// A source of the moments at which installed products should be checked again.
    /// </summary>
    public interface IMsiWatcherDriver : IDisposable
    {
        /// <summary>
        /// Raised when installations may have changed.
        /// </summary>
        event EventHandler EventFired;

        /// <summary>
        /// Raised when the driver stops working and will raise no more events.
        /// </summary>
        event EventHandler DriverFailed;

        void Start();
    }
}
