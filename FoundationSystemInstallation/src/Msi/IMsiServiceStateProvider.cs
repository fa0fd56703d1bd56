namespace Foundation.SystemInstallation.Msi
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Tells whether the Windows Installer service is free to take a package.
    /// </summary>
    public interface IMsiServiceStateProvider
    {
        /// <summary>
        /// Waits up to the timeout for the service to be free; false when it is still busy.
        /// </summary>
        bool WaitServiceFree(TimeSpan timeout);

        /// <summary>
        /// Waits up to the timeout for the service to be free; false when it is still busy or the
        /// token is cancelled.
        /// </summary>
        Task<bool> WaitServiceFreeAsync(TimeSpan timeout, CancellationToken token);
    }
}
