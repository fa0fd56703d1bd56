using System;
using System.Diagnostics;
using System.Globalization;
using System.ServiceProcess;

using Foundation.Annotations;
using Foundation.Interop.Service;
using Foundation.SystemInstallation.Executor;
using Foundation.SystemInstallation.Process;

using NLog;

namespace Suite.Installer.Cleanup.Service
{
    /// <summary>
    /// Stops a Windows service and, when its host process outlives the stop, hands that process to
    /// the process stopper.
    /// </summary>
    internal sealed class ServiceStopper : IServiceStopper
    {
        #region Static and constant fields

        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        #endregion

        #region Fields

        private readonly IProcessStopper _processStopper;
        private readonly ISystemChangesExecutor _systemChangesExecutor;

        #endregion

        #region  Constructors and destructors

        public ServiceStopper(IProcessStopper processStopper, ISystemChangesExecutor systemChangesExecutor)
        {
            Check.NotNull(processStopper, nameof(processStopper));
            Check.NotNull(systemChangesExecutor, nameof(systemChangesExecutor));

            _processStopper = processStopper;
            _systemChangesExecutor = systemChangesExecutor;
        }


        #endregion

        #region Public methods

        /// <summary>
        /// Opens a controller by name and disposes it after the stop, so callers need not own a
        /// ServiceController.
        /// </summary>
        public void StopService(string serviceName)
        {
            using (var service = new ServiceController(serviceName))
            {
                StopService(service);
            }
        }

        public void StopService(ServiceController service)
        {
            // An unknown service raises InvalidOperationException on first status read, which is
            // logged as "not found" below.
            try
            {
                Logger.Debug("Service state {0}", service.Status);
                // A pending transition is awaited first so the Running check below sees a settled
                // state; a service that stays pending past one minute throws the timeout caught at
                // the end.
                if (service.Status == ServiceControllerStatus.StartPending)
                {
                    service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMinutes(1));
                }
                else if (service.Status == ServiceControllerStatus.StopPending)
                {
                    service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMinutes(1));
                }

                if (service.Status == ServiceControllerStatus.Running)
                {
                    // The process is captured before stopping, because once the service is stopped
                    // its native status no longer carries the process id.
                    Process serviceProcess = null;
                    try
                    {
                        if (ServiceUtility.QueryServiceStatus(service.ServiceHandle, out var status))
                        {
                            serviceProcess = Process.GetProcessById(status.ProcessId);
                        }
                        else
                        {
                            Logger.Warn("Failed to get service {0} native status", service);
                        }

                        // The whole stop, including the fallback kill, runs through the system
                        // changes executor as one change.
                        _systemChangesExecutor.Execute(() =>
                        {
                            try
                            {
                                // A service that is already stopping or cannot accept a stop
                                // raises InvalidOperationException; the wait below still decides
                                // the outcome.
                                service.Stop();
                            }
                            catch (InvalidOperationException)
                            {
                                // ignore
                            }

                            var stopService = false;
                            try
                            {
                                // The process can outlive the Stopped state for a while, so an
                                // extra 30 seconds is granted for it to exit.
                                service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMinutes(1));
                                if (serviceProcess != null)
                                {
                                    if (serviceProcess.HasExited || serviceProcess.WaitForExit(30000))
                                    {
                                        Logger.Info("Service process {0} exited", serviceProcess);
                                    }
                                    else
                                    {
                                        Logger.Error("Service process did not exit", serviceProcess);
                                        stopService = true;
                                    }
                                }
                            }
                            catch (System.ServiceProcess.TimeoutException)
                            {
                                Logger.Error(CultureInfo.InvariantCulture, "Service {0} did not stop for the allocated time", service);
                                // A stop timeout here is caught inside the lambda, so the process
                                // is killed instead of the error reaching the outer handler.
                                stopService = true;
                            }

                            if (stopService && serviceProcess != null)
                            {
                                _processStopper.StopProcess(serviceProcess);
                            }
                        });
                    }
                    finally
                    {
                        // Disposed after the executor returns, so the lambda never sees a disposed
                        // Process.
                        serviceProcess?.Dispose();
                    }
                }
            }
            catch (InvalidOperationException)
            {
                Logger.Info(CultureInfo.InvariantCulture, "Service {0} not found", service);
            }
            catch (System.ServiceProcess.TimeoutException ex)
            {
                Logger.Error(ex);
            }
        }

        #endregion
    }
}
