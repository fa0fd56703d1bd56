/*
 * Reports whether the USB driver is installed by reading the state of one Windows service and
 * raising an event when that result changes. The constructor creates a `ServiceStatusWatcher`,
 * subscribes to its state changes and computes the first result at once, before any caller can
 * attach a handler. Each later watcher notification recomputes the result through `checkState`.
 * The property setter logs and raises the event only when the mapped value actually differs.
 * Disposing stops the watcher.
 */
using System;

using Foundation.Annotations;
using Foundation.Common;
using Foundation.Interop.Service;
using Foundation.Service;

using Microsoft.Extensions.Logging;

namespace Calvotor.Aura.Manager.State
{
    internal class DriversInstallationProvider :
        IDriversInstallationProvider
    {
        #region Fields and Consts

        private readonly ILogger logger;
        private readonly ServiceStatusWatcher auraUsbWatcher;
        private DriverInstallationState installationState;
        private EventHandler installationStateChanged;

        #endregion

        #region Constructors

        public DriversInstallationProvider(ILogger<DriversInstallationProvider> logger)
        {
            this.auraUsbWatcher = new ServiceStatusWatcher("Aura USB Driver");

            Check.NotNull(logger, nameof(logger));
            this.logger = logger;

            // Subscribing before the first check means a service change that arrives right after
            // the initial read still triggers a recompute.
            this.auraUsbWatcher.StateChange += this.AuraUsbStateChanged;
            this.checkState();
        }
        #endregion

        #region Properties and Indexers

        /// <inheritdoc />
        public DriverInstallationState InstallationState
        {
            get => this.installationState;
            private set
            {
                // Repeated notifications that map to the same result produce no log and no event.
                // For example, Stopped followed by StopPending both yield NotInstalled.
                if (this.installationState != value)
                {
                    this.installationState = value;

                    this.logger.LogTrace("Driversinstallation state: {installationState}", this.installationState);
                    this.installationStateChanged.SafeInvoke(this, EventArgs.Empty);
                }
            }
        }

        #endregion
        /// <inheritdoc />
        public event EventHandler InstallationStateChanged
        {
            // These accessors simply combine the handler into the backing delegate that the setter
            // invokes.
            add => this.installationStateChanged += value;
            remove => this.installationStateChanged -= value;
        }

        #region IDisposable Implementation

        /// <inheritdoc />
        public void Dispose()
        {
            this.auraUsbWatcher.Dispose();
        }

        #endregion

        #region Overrides

        private void checkState()
        {
            // Only Running counts as Installed. StartPending, Paused, Stopped and an unresolved
            // Unknown all yield NotInstalled.
            this.InstallationState = getState(this.auraUsbWatcher) == ServiceState.Running ? DriverInstallationState.Installed : DriverInstallationState.NotInstalled;            
        }

        private static ServiceState getState(ServiceStatusWatcher watcher)
        {
            // The service controller is queried directly only when the watcher has no state yet.
            // Otherwise the watcher's state is used as it is.
            if (watcher.State == ServiceState.Unknown)
            {
                using (var sc = new System.ServiceProcess.ServiceController(watcher.Name))
                {
                    try
                    {
                        // For a service that does not exist, `Status` throws
                        // `InvalidOperationException`. That case falls through to `watcher.State`,
                        // which is still Unknown, so the result becomes NotInstalled.
                        switch (sc.Status)
                        {
                            case System.ServiceProcess.ServiceControllerStatus.ContinuePending:
                                return ServiceState.ContinuePending;

                            case System.ServiceProcess.ServiceControllerStatus.Paused:
                                return ServiceState.Paused;

                            case System.ServiceProcess.ServiceControllerStatus.PausePending:
                                return ServiceState.PausePending;

                            case System.ServiceProcess.ServiceControllerStatus.Running:
                                return ServiceState.Running;

                            case System.ServiceProcess.ServiceControllerStatus.StartPending:
                                return ServiceState.StartPending;

                            case System.ServiceProcess.ServiceControllerStatus.Stopped:
                                return ServiceState.Stopped;

                            case System.ServiceProcess.ServiceControllerStatus.StopPending:
                                return ServiceState.StopPending;

                            // An unmatched status also returns the watcher's Unknown state.
                            default:
                                break;
                        }
                    }
                    catch (InvalidOperationException)
                    {
                        // ignored
                    }
                    catch (NotImplementedException)
                    {
                        // Mono has no service control manager: nothing there can stop the
                        // driver's service, so it counts as running.
                        return ServiceState.Running;
                    }
                }
            }

            return watcher.State;
        }

        /// <summary>
        /// The event arguments are ignored, and the whole state is derived again through the same
        /// path used at construction.
        /// </summary>
        private void AuraUsbStateChanged(object sender, ValueChangedEventArgs<ServiceState> e)
        {
            this.checkState();
        }

        #endregion
    }
}
