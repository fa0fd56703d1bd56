/*
 * Drives the package manager until the engine is reported installed, retrying each unsuccessful
 * round after waiting for internet access or ten seconds. Each round clears the
 * installation-failed flag, runs one update check, then reads the engine state and that flag. An
 * installed engine ends the loop, and a set flag turns into an exception. A per-instance counter
 * caps the rounds at ten, and cancelling the token ends the ten-second wait with an exception.
 */
using System;
using Microsoft.Extensions.Logging;
using System.Threading;
using System.Threading.Tasks;
using Calvotor.Aura.Manager.State;
using Calvotor.PackageManager;
using Foundation.Annotations;
using Foundation.Networking;

namespace Calvotor.Aura.Manager.Update.PackageUpdater
{
    internal sealed class AuraPackageUpdater : IAuraPackageUpdater
    {
        /// <summary>
        /// Checked after incrementing, so rounds 1 to 10 run and the 11th throws.
        /// </summary>
        private const uint MaxAttempts = 10;

        private readonly ILogger logger;
        private readonly IInstalledPackagesProvider installedPackagesProvider;
        private readonly INetworkConnectivityProvider networkConnectivityProvider;
        private readonly IPackageManager packageManager;
        private readonly IEngineInstallationProvider engineInstallationProvider;
        private readonly IAuraPackageInstallationErrorManager packageInstallationErrorManager;
        /// <summary>
        /// Nothing here resets it, so rounds accumulate across all UpdateAsync calls on one
        /// instance.
        /// </summary>
        private uint retryCount;

        public AuraPackageUpdater(ILogger<AuraPackageUpdater> logger, IPackageManager packageManager,
            IInstalledPackagesProvider installedPackagesProvider, INetworkConnectivityProvider networkConnectivityProvider,
            IEngineInstallationProvider engineInstallationProvider,
            IAuraPackageInstallationErrorManager packageInstallationErrorManager)
        {
            Check.NotNull(logger, nameof(logger));
            Check.NotNull(packageManager, nameof(packageManager));
            Check.NotNull(installedPackagesProvider, nameof(installedPackagesProvider));
            Check.NotNull(networkConnectivityProvider, nameof(networkConnectivityProvider));
            Check.NotNull(engineInstallationProvider, nameof(engineInstallationProvider));
            Check.NotNull(packageInstallationErrorManager, nameof(packageInstallationErrorManager));

            this.logger = logger;
            this.packageManager = packageManager;
            this.installedPackagesProvider = installedPackagesProvider;
            this.networkConnectivityProvider = networkConnectivityProvider;
            this.engineInstallationProvider = engineInstallationProvider;
            this.packageInstallationErrorManager = packageInstallationErrorManager;
        }

        public async Task UpdateAsync(CancellationToken token)
        {
            // An engine that is already installed skips the loop and leaves the retry counter
            // untouched.
            if (engineInstallationProvider.InstallationState == EngineInstallationState.Installed)
            {
                return;
            }

            logger.LogTrace("Entering update loop");
            try
            {
                while (true)
                {
                    IncrementRetryCount();
                    // Cleared first so that the flag read after the attempt reflects only this
                    // round.
                    packageInstallationErrorManager.InstallationFailed = false;
                    await AttemptUpdate(token).ConfigureAwait(false);
                    if (engineInstallationProvider.InstallationState == EngineInstallationState.Installed)
                    {
                        return;
                    }

                    // A flag set during the attempt stops the loop with an exception instead of
                    // another retry.
                    if (packageInstallationErrorManager.InstallationFailed)
                    {
                        throw new PackageManagerException("installation failed");
                    }

                    logger.LogTrace("Packages not downloaded - retrying");
                    // While offline, wait for connectivity instead of the fixed delay, so the next
                    // round does not start without a network.
                    if (!networkConnectivityProvider.IsConnectedToInternet)
                    {
                        logger.LogTrace("Not connected to internet - will wait for connection");
                        await networkConnectivityProvider.WaitForInternetConnection(token).ConfigureAwait(false);
                        logger.LogTrace("Connected to internet");
                    }
                    else
                    {
                        // Wait for a short while before attempting again
                        await Task.Delay(TimeSpan.FromSeconds(10), token).ConfigureAwait(false);
                    }
                }
            }
            finally
            {
                // Logged on every exit, including the retry-limit exception and cancellation.
                logger.LogTrace("Exiting update loop");
            }
        }

        private async Task AttemptUpdate(CancellationToken token)
        {
            try
            {
                // Package manager errors are logged and swallowed here; the caller judges the
                // round by the engine state and the failure flag instead.
                await packageManager.CheckForUpdates(token).ConfigureAwait(false);
            }
            catch (PackageManagerException ex)
            {
                logger.LogError(ex, "Install packages {packages} failed", new object[] { "all" });
            }
        }

        private void IncrementRetryCount()
        {
            // Saturates at uint.MaxValue instead of wrapping to zero, which would restart the
            // count.
            if (retryCount != uint.MaxValue)
            {
                ++retryCount;
            }

            if (retryCount > MaxAttempts)
            {
                throw new PackageManagerException(
                    string.Format("unable to install or update packages after {0} attempts", MaxAttempts));
            }
        }
    }
}
