/*
 * Works out whether the engine package is present and usable by comparing its installed version
 * with the version the engine contract expects, and publishes the result as InstallationState.
 * UpdateInstallationState is the only path that recomputes the state. The private setter logs and
 * raises InstallationStateChanged only when the value differs, so callers can re-run the check
 * freely.
 */
using Calvotor.Aura.Manager.Engine;
using Calvotor.Aura.Manager.Update.PackageUpdater;
using Foundation.Annotations;
using Foundation.Common;
using Microsoft.Extensions.Logging;
using System;
using Check = Foundation.Annotations.Check;

namespace Calvotor.Aura.Manager.State
{
    internal class EngineInstallationProvider : IEngineInstallationProvider, IEngineInstallationControl
    {        
        private readonly ILogger _logger;                
        private readonly IEngineContractProvider _engineContractProvider;
        
        private readonly IEnginePackageInfoProvider _enginePackageInfoProvider;

        /// <summary>
        /// Serializes UpdateInstallationState so that one call's version lookup and state write
        /// cannot interleave with another call's; the getter reads without it.
        /// </summary>
        private readonly object _lockObject = new object();
        
        /// <summary>
        /// Holds the enum's default value until the first UpdateInstallationState call, and no
        /// event is raised for that starting value.
        /// </summary>
        private EngineInstallationState _installationState;
        /// <inheritdoc/>
        public event EventHandler InstallationStateChanged;

        /// <inheritdoc/>
        public EngineInstallationState InstallationState
        {
            get => _installationState;
            private set
            {
                // Repeated checks that reach the same result neither log nor notify.
                if (_installationState != value)
                {
                    _installationState = value;
                    _logger.LogTrace("Engine installation state updated to {state}", _installationState);
                    // Runs while UpdateInstallationState still holds _lockObject, so handlers
                    // execute inside the lock.
                    InstallationStateChanged.SafeInvoke(this, EventArgs.Empty);
                }
            }
        }
        
        public EngineInstallationProvider([NotNull]ILogger<EngineInstallationProvider> logger,
                                            [NotNull] IEngineContractProvider engineContractProvider,
                                            [NotNull]IEnginePackageInfoProvider enginePackageInfoProvider)
        {
            Check.NotNull(logger, nameof(logger));
            Check.NotNull(engineContractProvider, nameof(engineContractProvider));
            Check.NotNull(enginePackageInfoProvider, nameof(enginePackageInfoProvider));
            _logger = logger;
            _engineContractProvider = engineContractProvider;
            _enginePackageInfoProvider = enginePackageInfoProvider;
        }

        /// <inheritdoc/>
        public void UpdateInstallationState()
        {
            lock (_lockObject)
            {
                if (false == _enginePackageInfoProvider.TryGetVersion(out var engineVersion))
                {
                    InstallationState = EngineInstallationState.NotInstalled;
                }
                else if (engineVersion.Major != _engineContractProvider.Version)
                {
                    InstallationState = EngineInstallationState.IncompatibleVersion;
                }
                else
                {
                    InstallationState = EngineInstallationState.Installed;
                }
            }
        }
    }
}
