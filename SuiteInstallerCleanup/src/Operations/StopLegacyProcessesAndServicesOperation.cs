/*
 * Stops the legacy product. It first stops the process named Identity Guard through
 * IProcessStopper, then each installed service named exactly IdentityGuardService through
 * IServiceStopper. The whole array from GetServices goes to DisposeAll at the end, whether a
 * controller matched or not.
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
    internal sealed class StopLegacyProcessesAndServicesOperation : OperationBase
    {
        [SuppressMessage("ReSharper", "StaticMemberInGenericType")]
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        private readonly IProcessStopper _processStopper;
        private readonly IServiceStopper _serviceStopper;

        public StopLegacyProcessesAndServicesOperation(IProcessStopper processStopper, IServiceStopper serviceStopper)
        {
            Check.NotNull(processStopper, nameof(processStopper));
            Check.NotNull(serviceStopper, nameof(serviceStopper));

            _processStopper = processStopper;
            _serviceStopper = serviceStopper;
        }

        protected override void ExecuteCore()
        {
            const string processName = "Identity Guard";
            _processStopper.StopProcess(processName);

            var services = System.ServiceProcess.ServiceController.GetServices();
            // The Where is lazy, so Count() for the log and the foreach each run the filter over
            // the same array. No second GetServices call is made.
            var foundServices = services
                .Where(p => p.ServiceName == "IdentityGuardService");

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
                // Passing the whole array rather than only foundServices releases the controllers
                // the filter skipped. The finally block does this even if StopService throws.
                services.DisposeAll();
            }
        }
    }
}
