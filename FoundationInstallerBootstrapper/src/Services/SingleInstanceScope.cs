/*
 * Limits concurrent installer runs for a product through a named system semaphore with two slots,
 * named after the product's canonical name. Only the process that created the semaphore, or a
 * process launched to uninstall, may try to take a slot, and that attempt never blocks. A taken
 * slot is given back in Dispose.
 */
using System;
using System.Threading;

using Foundation.Annotations;
using Foundation.Installer.Common;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

using LaunchAction = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction;

namespace Foundation.Installer.Bootstrapper.Services
{
    /// <summary>
    /// Single instance scope.
    /// </summary>
    internal class SingleInstanceScope : ISingleInstanceScope
    {
        private const string InstallMutexSuffix = "_INSTALL_MUTEX";

        private readonly Semaphore _semaphore;
        private readonly bool _semaphoreCreated;
        private readonly IBootstrapperCommand _bootstrapperCommand;
        private bool _isCaptured;

        /// <summary>
        /// Initializes a new instance of the <see cref="SingleInstanceScope"/> class.
        /// </summary>
        /// <param name="productInstance">Product instance.</param>
        /// <param name="bootstrapperCommand">Bootstrapper command.</param>
        public SingleInstanceScope(
            IProductInstance productInstance,
            IBootstrapperCommand bootstrapperCommand)
        {
            productInstance.NotNull(nameof(productInstance));
            bootstrapperCommand.NotNull(nameof(bootstrapperCommand));

            _bootstrapperCommand = bootstrapperCommand;
            // The out flag tells whether this process created the named semaphore or opened one
            // that already existed.
            _semaphore = new Semaphore(2, 2, $"{productInstance.CanonicalName}{InstallMutexSuffix}", out _semaphoreCreated);
        }

        /// <summary>
        /// Try to captures the instance.
        /// </summary>
        /// <returns><c>true</c> if captures; otherwise, <c>false</c>.</returns>
        public bool TryCapture()
        {
            // Example: a first install run creates the semaphore and takes a slot, leaving one. A
            // second install run did not create it and fails at once. An uninstall run still takes
            // the remaining slot, and a further uninstall run finds none.
            var shouldCaptureInstance = _semaphoreCreated || _bootstrapperCommand.Action == LaunchAction.Uninstall;
            _isCaptured = shouldCaptureInstance && _semaphore.WaitOne(TimeSpan.Zero);
            return _isCaptured;
        }

        /// <summary>
        /// Dispose method.
        /// </summary>
        public void Dispose()
        {
            if (_isCaptured)
            {
                // Cleared before Release so that a repeated Dispose does not release the slot
                // twice; any exception from Release is swallowed so the handle is still disposed.
                _isCaptured = false;

                try
                {
                    _semaphore.Release();
                }
                catch
                {
                }
            }

            _semaphore.Dispose();
        }
    }
}
