/*
 * Checks a server package list against the locally installed packages and, for each one that needs
 * it, downloads and installs it, one package at a time. CheckForUpdates puts all of this work on a
 * task queue. For each package it picks an installer by name, runs the download while a
 * memory-intensive operation is open, runs the install after that operation is closed, and then
 * records the new installed version. The per-package helpers keep a name-to-state map current and
 * raise events at each step, so callers can poll GetPackageActionState or subscribe to the events.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Threading;
using Foundation.Memory;
using Microsoft.Extensions.Logging;

namespace Calvotor.PackageManager
{
    /// <summary>
    /// Its only mutable state is the package state map. Disposing it releases the task queue
    /// ownership token that the constructor creates.
    /// </summary>
    internal sealed class PackageManagerImpl : IPackageManager
    {
        private readonly ILogger _logger;
        private readonly IInstalledPackagesProvider _installedPackagesProvider;
        private readonly IPackageListProvider _packageListProvider;
        private readonly IReadOnlyCollection<PackageInstaller> _packageInstallers;
        private readonly IMemoryManager _memoryManager;
        /// <summary>
        /// The key is the package name, compared with the dictionary's default case-sensitive
        /// comparer, but installers are matched ignoring case. A package with no entry reads as
        /// None.
        /// </summary>
        private readonly ConcurrentDictionary<string, PackageActiveState> _packageStates = new ConcurrentDictionary<string, PackageActiveState>();
        private readonly ITaskQueue _taskQueue;
        private readonly ITaskQueueOwnershipToken _tasksOwnershipToken;

        public PackageManagerImpl(
            ILogger<PackageManagerImpl> logger,
            IInstalledPackagesProvider installedPackagesProvider,
            IPackageListProvider packageListProvider,
            IReadOnlyCollection<PackageInstaller> packageInstallers,
            IMemoryManager memoryManager)
        {
            this._logger = Check.NotNull(logger, nameof(logger));
            this._installedPackagesProvider = Check.NotNull(installedPackagesProvider, nameof(installedPackagesProvider));
            this._packageListProvider = Check.NotNull(packageListProvider, nameof(packageListProvider));
            this._packageInstallers = Check.NotNull(packageInstallers, nameof(packageInstallers));
            this._memoryManager = Check.NotNull(memoryManager, nameof(memoryManager));

            // The factory writes the ownership token through the ref argument, so
            // _tasksOwnershipToken is set here and later used by Dispose and DisposeAsync.
            this._taskQueue =
                TaskQueueFactory.CreateWithLogging(
                    nameof(PackageManagerImpl),
                    ref this._tasksOwnershipToken).CreateSingle();
        }

        public event EventHandler<PackageEventArgs> DownloadStarted;
        public event EventHandler<PackageEventArgs> DownloadCompleted;
        public event EventHandler<PackageDownloadFailedEventArgs> DownloadFailed;
        public event EventHandler<PackageDownloadProgressEventArgs> DownloadProgressChanged;
        public event EventHandler<PackageEventArgs> InstallationStarted;
        public event EventHandler<PackageEventArgs> InstallationCompleted;
        public event EventHandler<PackageInstallationFailedEventArgs> InstallationFailed;

        /// <summary>
        /// Returns the number of packages fully updated. For example, take three server packages:
        /// the first is not installed, the second downloads and installs, and the third fails to
        /// download. The result is 1.
        /// </summary>
        public Task<int> CheckForUpdates(CancellationToken cancellationToken)
        {
            return this._taskQueue.WithOperationName(nameof(CheckForUpdates)).Enqueue(
                async (cancellation) =>
                {
                    var updatedPackages = 0;

                    // The loop below checks cancellation for each package; this query gets the
                    // queue's token directly.
                    var serverPackages = await this._packageListProvider.QueryPackageList(cancellation).ConfigureAwait(false);

                    foreach (var package in serverPackages)
                    {
                        cancellation.ThrowIfCancellationRequested();

                        // Entries without a name or version are skipped silently, with no log.
                        if (package.Name == null || package.Version == null)
                            continue;

                        if (!this._installedPackagesProvider.TryGetInstalledPackageVersion(
                                package.Name,
                                out var installedPackageVersion))
                        {
                            this._logger.LogInformation(
                                "Skip inappropriate package '{PackageName}' because it is not installed",
                                package.Name);

                            continue;
                        }

                        // The first installer whose name matches ignoring case wins, so a
                        // duplicate installer name is never reached.
                        var installer = this._packageInstallers.FirstOrDefault(x => string.Equals(x.Name, package.Name, StringComparison.OrdinalIgnoreCase));
                        if (installer == null)
                        {
                            this._logger.LogWarning(
                                "Failed to find package installer with the name '{PackageName}'",
                                package.Name);

                            continue;
                        }

                        // The installer decides from the server entry and the installed version
                        // whether an update is due.
                        if (!installer.ShouldInstall(package, installedPackageVersion))
                        {
                            this._logger.LogInformation(
                                "Skip update package '{PackageName}'",
                                package.Name);

                            continue;
                        }


                        IDisposable memoryOperationToken = null;
                        try
                        {
                            // The memory-intensive operation covers only the download. The finally
                            // block below disposes it before the install step starts.
                            memoryOperationToken = this._memoryManager.StartIntensiveOperation(IntensiveOperationParams.All);

                            try
                            {
                                var updateResult = await this.PerformDownloadAndInstall(
                                    installer,
                                    package,
                                    cancellation).ConfigureAwait(false);
                                // On a false result the download failed and was already logged.
                                // The continue still runs both finally blocks, so the memory token
                                // is released before the next package.
                                if (!updateResult)
                                {
                                    continue;
                                }
                            }
                            finally
                            {
                                // Yields once so that the memory token is disposed in a later
                                // continuation, not synchronously after the download.
                                await Task.Yield();
                            }
                        }
                        catch (OperationCanceledException)
                        {
                            // A cancellation stops the whole loop and faults the queued task;
                            // packages not yet processed are left untouched.
                            throw;
                        }
                        catch (PackageManagerException)
                        {
                            throw;
                        }
                        finally
                        {
                            memoryOperationToken?.Dispose();
                        }

                        // Runs after the memory token is disposed, and no cancellation token is
                        // passed, so an install that has started is not cancelled from here.
                        var updateConfigurationResult = await this.PerformUpdateConfigurationAndContent(
                            installer,
                            package).ConfigureAwait(false);
                        if (!updateConfigurationResult)
                        {
                            continue;
                        }

                        // The version is recorded only after both download and install succeed. A
                        // package that fails either step is offered again on the next check.
                        this._installedPackagesProvider.SetInstalledPackageVersion(
                            package.Name,
                            package.Version);

                        updatedPackages++;

                        // The package that triggers the stop is still counted.
                        if (installer.ShouldStopFurtherUpdates)
                            break;
                    }

                    return updatedPackages;
                },
                cancellationToken);

        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // Releases the ownership token that the task queue handed out in the constructor.
            this._tasksOwnershipToken.Dispose();
        }

        public async ValueTask DisposeAsync()
        {
           await  this._tasksOwnershipToken.DisposeAsync().ConfigureAwait(false);
        }
        
        /// <summary>
        /// Unknown names return None. A null name makes ConcurrentDictionary.TryGetValue throw
        /// ArgumentNullException.
        /// </summary>
        public PackageActiveState GetPackageActionState(string packageName)
        {
            if (this._packageStates.TryGetValue(packageName, out var state))
            {
                return state;
            }

            return PackageActiveState.None;
        }

        /// <summary>
        /// The state moves from Downloading to WaitingInstallation to Installing and back to None
        /// on success. Either failure resets it to None.
        /// </summary>
        private void OnPackageDownloadStarted(Package package)
        {
            this._packageStates[package.Name] = PackageActiveState.Downloading;

            this.DownloadStarted.SafeInvoke(this, new PackageEventArgs(package));
        }

        /// <summary>
        /// WaitingInstallation lasts from here until the install step starts. The memory token is
        /// disposed in that gap.
        /// </summary>
        private void OnPackageDownloadFinished(Package package)
        {
            this._packageStates[package.Name] = PackageActiveState.WaitingInstallation;

            this.DownloadCompleted.SafeInvoke(this, new PackageEventArgs(package));
        }

        /// <summary>
        /// After a download failure the state returns to None, not to a failed state, so pollers
        /// cannot tell a failure from idle.
        /// </summary>
        private void OnPackageDownloadFailed(Package package, Exception exception)
        {
            this._packageStates[package.Name] = PackageActiveState.None;

            this.DownloadFailed.SafeInvoke(this, new PackageDownloadFailedEventArgs(package, exception));
        }

        /// <summary>
        /// Set just before installer.Install runs.
        /// </summary>
        private void OnPackageInstallationStarted(Package package)
        {
            this._packageStates[package.Name] = PackageActiveState.Installing;

            this.InstallationStarted.SafeInvoke(this, new PackageEventArgs(package));
        }
        
        /// <summary>
        /// A successful install also ends in None, the same as a package that was never touched.
        /// </summary>
        private void OnPackageInstallationFinished(Package package)
        {
            this._packageStates[package.Name] = PackageActiveState.None;

            this.InstallationCompleted.SafeInvoke(this, new PackageEventArgs(package));
        }

        private void OnPackageInstallationFailed(Package package, Exception exception)
        {
            this._packageStates[package.Name] = PackageActiveState.None;

            this.InstallationFailed.SafeInvoke(this, new PackageInstallationFailedEventArgs(package, exception));
        }

        /// <summary>
        /// Only downloads, despite the name. It returns true once the download completes, and false
        /// on any error other than cancellation; a cancellation is rethrown after the state is
        /// reset.
        /// </summary>
        private async Task<bool> PerformDownloadAndInstall(PackageInstaller installer, Package package, CancellationToken token)
        {
            try
            {
                this.OnPackageDownloadStarted(package);

                // Progress<double> captures the current SynchronizationContext at construction, so
                // progress reports are posted there and re-raised as DownloadProgressChanged.
                var progress = new Progress<double>();
                EventHandler<double> progressHandler = (sender, e) => this.DownloadProgressChanged.SafeInvoke(
                    this,
                    new PackageDownloadProgressEventArgs(package, e));
                progress.ProgressChanged += progressHandler;

                try
                {
                    await installer.Download(package, progress, token).ConfigureAwait(false);
                }
                finally
                {
                    // Removing the handler in finally stops later progress reports from this
                    // Progress instance from being forwarded once the download has ended, whether
                    // it succeeded or not.
                    progress.ProgressChanged -= progressHandler;
                }

                this.OnPackageDownloadFinished(package);

                return true;
            }
            catch (OperationCanceledException e)
            {
                this._logger.LogInformation(
                    e,
                    "Package download and installation cancelled '{PackageName}' '{PackageVersion}'",
                    package.Name,
                    package.Version);

                // Subscribers see a DownloadFailed event for cancellation as well as for errors,
                // with the exception attached.
                this.OnPackageDownloadFailed(package, e);

                throw;
            }
            catch (Exception e)
            {
                this._logger.LogError(
                    e,
                    "Exception occured while download and intallation package '{PackageName}' '{PackageVersion}'",
                    package.Name,
                    package.Version);

                this.OnPackageDownloadFailed(package, e);
                return false;
            }
        }

        /// <summary>
        /// Runs the installer's install step. It returns true on success and false on any error
        /// except cancellation, which is rethrown and so ends CheckForUpdates.
        /// </summary>
        private async Task<bool> PerformUpdateConfigurationAndContent(PackageInstaller installer, Package package)
        {
            try
            {
                this.OnPackageInstallationStarted(package);

                await installer.Install(package).ConfigureAwait(false);

                this.OnPackageInstallationFinished(package);

                return true;
            }
            catch (OperationCanceledException e)
            {
                this._logger.LogInformation(
                    e,
                    "Package installation cancelled '{PackageName}' '{PackageVersion}'",
                    package.Name,
                    package.Version);

                this.OnPackageInstallationFailed(package, e);

                // The rethrow reaches CheckForUpdates, which lets the queued task end with the
                // cancellation.
                throw;
            }
            catch (Exception e)
            {
                this._logger.LogError(
                    e,
                    "Exception occured while intallation package '{PackageName}' '{PackageVersion}'",
                    package.Name,
                    package.Version);

                this.OnPackageInstallationFailed(package, e);
                // A false result makes the caller skip recording the version, so the installed
                // version keeps its old value.
                return false;
            }
        }
    }
}
