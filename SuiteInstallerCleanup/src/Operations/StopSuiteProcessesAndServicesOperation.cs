/*
 * Stops the current suite: the DaldaTro.App process first, then each service whose name passes
 * IsVersionedService, through IServiceStopper. The services come from one GetServices snapshot,
 * and that whole array goes to DisposeAll afterwards.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using Foundation.Annotations;
using Foundation.Common.Extensions;
using Foundation.SystemInstallation.Process;
using NLog;
using Suite.Installer.Cleanup.Service;

namespace Suite.Installer.Cleanup.Operations
{
    internal sealed class StopSuiteProcessesAndServicesOperation : OperationBase
    {
        [SuppressMessage("ReSharper", "StaticMemberInGenericType")]
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        private readonly IProcessStopper _processStopper;
        private readonly IServiceStopper _serviceStopper;

        public StopSuiteProcessesAndServicesOperation(IProcessStopper processStopper, IServiceStopper serviceStopper)
        {
            Check.NotNull(processStopper, nameof(processStopper));
            Check.NotNull(serviceStopper, nameof(serviceStopper));

            _processStopper = processStopper;
            _serviceStopper = serviceStopper;
        }

        protected override void ExecuteCore()
        {
            _processStopper.StopProcess("DaldaTro.App");

            var services = System.ServiceProcess.ServiceController.GetServices();
            // The filter is lazy, so Count() and the foreach each enumerate it. IsVersionedService
            // therefore runs twice per service, but always against the same array.
            var foundServices = services
                .Where(p => p.ServiceName.IsVersionedService());

            Logger.Info(CultureInfo.InvariantCulture, "Found {0} services", foundServices.Count());

            try
            {
                foreach (var service in foundServices)
                {
                    _serviceStopper.StopService(service);
                }
            }
            finally
            {
                // Runs even if StopService throws, and also covers controllers whose names did not
                // match.
                services.DisposeAll();
            }
        }
    }
}
