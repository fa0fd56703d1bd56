using System;
using System.Threading;
using System.Threading.Tasks;

namespace Calvotor.PackageManager
{
    /// <summary>
    /// Updates the installed packages from the server's package list, and tells each download and
    /// installation step.
    /// </summary>
    public interface IPackageManager : IDisposable, IAsyncDisposable
    {
        event EventHandler<PackageEventArgs> DownloadStarted;
        event EventHandler<PackageEventArgs> DownloadCompleted;
        event EventHandler<PackageDownloadFailedEventArgs> DownloadFailed;
        event EventHandler<PackageDownloadProgressEventArgs> DownloadProgressChanged;
        event EventHandler<PackageEventArgs> InstallationStarted;
        event EventHandler<PackageEventArgs> InstallationCompleted;
        event EventHandler<PackageInstallationFailedEventArgs> InstallationFailed;

        /// <summary>
        /// Downloads and installs every installed package the server has newer; gives how many
        /// were updated.
        /// </summary>
        Task<int> CheckForUpdates(CancellationToken cancellationToken);

        PackageActiveState GetPackageActionState(string packageName);
    }
}
