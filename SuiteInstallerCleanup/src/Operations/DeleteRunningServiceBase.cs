/*
 * Service deletion operation whose service list is computed at run time. A subclass filters the
 * machine's services and marks each one to stop or not, and DeleteServiceOperationBase then
 * deletes them by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using Foundation.Annotations;
using Foundation.Common.Extensions;
using Foundation.Interop.Service;
using Foundation.SystemInstallation.Executor;
using Microsoft.Extensions.Logging;
using Suite.Installer.Cleanup.Reboot;
using Suite.Installer.Cleanup.Service;

namespace Suite.Installer.Cleanup.Operations;

internal abstract class DeleteRunningServiceBase : DeleteServiceOperationBase
{
    private readonly ILogger _logger;
    private readonly IRegistryServiceRemover _registryServiceRemover;
    private readonly IRebootScheduler _rebootScheduler;
    private readonly ISystemChangesExecutor _systemChangesExecutor;

    public DeleteRunningServiceBase(ILogger<DeleteRunningServiceBase> logger, IRegistryServiceRemover registryServiceRemover, IRebootScheduler rebootScheduler, ISystemChangesExecutor systemChangesExecutor) : base(logger, registryServiceRemover, rebootScheduler, systemChangesExecutor)
    {
        Check.NotNull(logger, nameof(logger));
        Check.NotNull(registryServiceRemover, nameof(registryServiceRemover));
        Check.NotNull(rebootScheduler, nameof(rebootScheduler));
        Check.NotNull(systemChangesExecutor, nameof(systemChangesExecutor));

        _logger = logger;
        _registryServiceRemover = registryServiceRemover;
        _rebootScheduler = rebootScheduler;
        _systemChangesExecutor = systemChangesExecutor;
    }

    protected override IEnumerable<(String name, Boolean stop)> Services
    {
        get
        {
            // GetServices returns a new controller for every non-driver service on the machine,
            // each of which must be disposed.
            ServiceController[] serviceControllers = ServiceController.GetServices();
            try
            {
                var runningServices = FilterRunningServices(serviceControllers);
                _logger.LogInformation("Found {count} services", runningServices.Count());
                
                // ToList copies the names and stop flags out while the controllers are still live,
                // because the finally block disposes them before the caller iterates.
                return runningServices.Select(p => (p.Item1.ServiceName, p.Item2)).ToList();
            }
            finally
            {
                serviceControllers.DisposeAll();
            }
        }
    }

    /// <summary>
    /// Receives every controller from GetServices and returns the subset to delete, each paired
    /// with whether it should be stopped first.
    /// </summary>
    protected abstract IEnumerable<(ServiceController controller, Boolean stop)> FilterRunningServices(IEnumerable<ServiceController> allServices);
}
