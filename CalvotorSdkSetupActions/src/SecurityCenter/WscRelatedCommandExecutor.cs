/*
 * Runs an action only after the Windows Security Center service is up. If IWscServiceStateProvider
 * reports it is not running, the service is started through ServiceController and the calling
 * thread blocks until the provider raises a change with IsRunning true.
 */
using System;
using System.ServiceProcess;
using System.Threading;

namespace Calvotor.Sdk.Setup.Actions.SecurityCenter
{
    internal class WscRelatedCommandExecutor : IWscRelatedCommandExecutor
    {
        private const string SecurityCenterService = "wscsvc";

        private readonly ILogger _logger;
        private readonly IWscServiceStateProvider _serviceStateProvider;

        public WscRelatedCommandExecutor(ILogger logger, IWscServiceStateProvider serviceStateProvider)
        {
            _logger = logger;
            _serviceStateProvider = serviceStateProvider;
        }

        public void Execute(Action command)
        {
            EnsureRunningAndReady();
            command();
        }

        private void EnsureRunningAndReady()
        {
            using var isRunningEvent = new ManualResetEventSlim(false);
            void OnIsRunningChanged(object sender, EventArgs e)
            {
                // Only a change to running releases the wait; changes to not running are ignored.
                if (_serviceStateProvider.IsRunning)
                {
                    isRunningEvent.Set();
                }
            }

            // Subscribe before checking whether service is running.
            _serviceStateProvider.IsRunningChanged += OnIsRunningChanged;

            try
            {
                // Start the service and wait in case it's not running.
                if (!_serviceStateProvider.IsRunning)
                {
                    _logger.Log("Waiting for WSC service to become available ...");
                    StartSecurityCenterService();
                    // There is no timeout: the wait ends only when the provider reports running.
                    isRunningEvent.Wait();
                }

                _logger.Log("WSC service is running and ready");
            }
            finally
            {
                _serviceStateProvider.IsRunningChanged -= OnIsRunningChanged;
            }
        }

        private void StartSecurityCenterService()
        {
            using var serviceController = new ServiceController(SecurityCenterService);
            var currentStatus = serviceController.Status;
            _logger.Log("WSC service status: {0}", currentStatus);
            // doStart records whether a Start call is needed once control reaches the shared
            // Running case.
            var doStart = false;
            switch (currentStatus)
            {
                // Already starting: wait until it runs, with no Start needed.
                case ServiceControllerStatus.StartPending:
                    serviceController.WaitForStatus(ServiceControllerStatus.Running);
                    goto case ServiceControllerStatus.Running;

                case ServiceControllerStatus.Stopped:
                    doStart = true;
                    goto case ServiceControllerStatus.Running;

                // Stopping: wait until it has stopped, then start it again.
                case ServiceControllerStatus.StopPending:
                    serviceController.WaitForStatus(ServiceControllerStatus.Stopped);
                    doStart = true;
                    goto case ServiceControllerStatus.Running;

                // Paused, pause-pending and continue-pending states are not handled and throw.
                default:
                    throw new NotImplementedException($"Unexpected service status: {currentStatus}");

                case ServiceControllerStatus.Running:
                    if (doStart)
                    {
                        _logger.Log("Starting WSC service ...");
                        // Start does not wait for Running here; readiness is signaled through the
                        // provider's change event that the caller waits on.
                        serviceController.Start();
                    }

                    break;
            }
        }
    }
}
