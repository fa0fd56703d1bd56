/*
 * Keeps the engine installation state current by re-running
 * IEngineInstallationControl.UpdateInstallationState when an MSI install completes for the x64
 * engine product or when the engine updater leaves Loading. Initialize wires both triggers and
 * then computes the state once, and Dispose undoes the wiring. Every trigger goes through the same
 * UpdateState call, so the state logic lives only in the installation provider.
 */
using Calvotor.Abstractions.Update;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Composition;
using Foundation.SystemInstallation.Msi;
using System;
using Suite.Identity;
using Check = Foundation.Annotations.Check;

namespace Calvotor.Aura.Manager.State
{
    internal class EngineInstallationStateUpdaterService : IContainerScopeService, IDisposable
    {
        private readonly IEngineInstallationControl _installationControl;
        private readonly IMsiWatcher _msiWatcher;
        private readonly IEngineUpdater _engineUpdater;
        private IDisposable _engineInstalledSubscription;
        public EngineInstallationStateUpdaterService([NotNull]IEngineInstallationControl engineInstallationControl,
                                                    [NotNull]IMsiWatcher msiWatcher,
                                                    [NotNull]IEngineUpdater engineUpdater)
        {
            Check.NotNull(engineInstallationControl, nameof(engineInstallationControl));
            Check.NotNull(msiWatcher, nameof(msiWatcher));
            Check.NotNull(engineUpdater, nameof(engineUpdater));
            _installationControl = engineInstallationControl;
            _msiWatcher = msiWatcher;
            _engineUpdater = engineUpdater;
        }

        public void Initialize()
        {
            // Subscribing before the first UpdateState means an install that completes after this
            // point still triggers a recheck.
            _engineInstalledSubscription =_msiWatcher.SubscribeInstalled(Defs.AvEngineX64Id, OnMsiActionCompleted);
            _engineUpdater.StateChanged += EngineUpdaterStateChanged;
            UpdateState();
        }

        public void Dispose()
        {
            // Null-conditional because Dispose may run without Initialize having set the
            // subscription.
            _engineInstalledSubscription?.Dispose();
            _engineUpdater.StateChanged -= EngineUpdaterStateChanged;
            
        }

        private void EngineUpdaterStateChanged(object sender, ValueChangedEventArgs<EngineUpdateState> e)
        {
            // Only a transition out of Loading triggers a recheck, whatever the new value is;
            // other transitions are ignored.
            if(e.OldValue == EngineUpdateState.Loading)
            {
                UpdateState();
            }            
        }

        private void UpdateState()
        {
            _installationControl.UpdateInstallationState();
        }

        /// <summary>
        /// The flag is ignored, and any reported install just triggers a recheck.
        /// </summary>
        private void OnMsiActionCompleted(bool e)
        {
            UpdateState();
        }
    }
}
