/*
 * Deletes a list of Windows services, by name, that a subclass supplies. For each service it opens
 * a controller, optionally stops it through the system-changes executor, deletes it through the
 * service API using its handle, and then also asks the registry remover to delete it. Stop and
 * delete failures are logged so the remaining services are still processed, and steps that leave
 * work pending request a reboot.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using Foundation.Annotations;
using Foundation.Interop.Service;
using Foundation.SystemInstallation.Executor;
using Microsoft.Extensions.Logging;
using Suite.Installer.Cleanup.Reboot;
using Suite.Installer.Cleanup.Service;

namespace Suite.Installer.Cleanup.Operations;

internal abstract class DeleteServiceOperationBase : OperationBase
{
    private readonly ILogger _logger;
    private readonly IRegistryServiceRemover _registryServiceRemover;
    private readonly IRebootScheduler _rebootScheduler;
    private readonly ISystemChangesExecutor _systemChangesExecutor;

    public DeleteServiceOperationBase(ILogger<DeleteServiceOperationBase> logger, IRegistryServiceRemover registryServiceRemover, IRebootScheduler rebootScheduler, ISystemChangesExecutor systemChangesExecutor)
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

    protected override void ExecuteCore()
    {
        DeleteServices();
    }

    /// <summary>
    /// Each tuple names a service and says whether to stop it before deletion.
    /// </summary>
    protected abstract IEnumerable<(String name, Boolean stop)> Services { get; }
    
    private void DeleteServices()
    {
        foreach ((String name, Boolean stop) in Services)
        {
            using (ServiceController controller = new ServiceController(name))
            {
                // Reading ServiceHandle throws InvalidOperationException when the service does not
                // exist. The handle then stays null, and only the registry removal below runs.
                SafeHandle serviceHandle = null;
                try
                {
                    serviceHandle = controller.ServiceHandle;
                }
                catch (InvalidOperationException)
                {
                    _logger.LogInformation("Service {name} not found", name);
                }

                if (serviceHandle != null)
                {
                    // Services flagged false are not stopped here; a reboot is requested instead.
                    if (stop)
                    {
                        try
                        {
                            // A stop failure is logged and the delete below still runs.
                            _systemChangesExecutor.Execute(() => controller.Stop());
                        }
                        catch (Exception e) when (e is InvalidOperationException or System.ComponentModel.Win32Exception)
                        {
                            _logger.LogError(e, "Failed to stop service {name}", name);
                        }
                    }
                    else
                    {
                        _rebootScheduler.ScheduleReboot();
                    }

                    try
                    {
                        _systemChangesExecutor.Execute(() =>
                        {
                            ServiceUtility.DeleteService(serviceHandle);
                        });
                    }
                    catch (System.ComponentModel.Win32Exception e)
                    {
                        _logger.LogError(e, "Failed to delete service {name} win WinAPI", name);
                    }
                }

                // This runs whether or not the service was found. When the remover returns true, a
                // reboot is also requested.
                if (_registryServiceRemover.DeleteService(name))
                {
                    _rebootScheduler.ScheduleReboot();
                }
            }
        }
    }
}
