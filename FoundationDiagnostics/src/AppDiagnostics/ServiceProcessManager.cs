using System;
using System.Linq;
using System.ServiceProcess;
using System.Threading.Tasks;
using Foundation.Annotations;
using Microsoft.Win32;
using NLog;

namespace Foundation.Diagnostics.AppDiagnostics;

/// <summary>
/// Stops and starts the services that <see cref="IServiceNameProvider"/> names (the string of each
/// pair), through the service control manager.
/// </summary>
public sealed class ServiceProcessManager : IServiceProcessManager
{
    private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
    private static readonly TimeSpan StatusTimeout = TimeSpan.FromSeconds(30);

    private readonly IServiceNameProvider _serviceNameProvider;

    public ServiceProcessManager(IServiceNameProvider serviceNameProvider)
    {
        _serviceNameProvider = Check.NotNull(serviceNameProvider, nameof(serviceNameProvider));
    }

    /// <summary>
    /// Task.Run moves the blocking service-control calls off the caller. Services are handled one
    /// at a time, each waiting up to 30 seconds.
    /// </summary>
    public ValueTask StopServices() =>
        new(Task.Run(() => ForEachService(service => ChangeStatus(service, ServiceControllerStatus.Stopped, service.Stop))));

    public ValueTask StartServices() =>
        new(Task.Run(() => ForEachService(service => ChangeStatus(service, ServiceControllerStatus.Running, service.Start))));

    /// <summary>
    /// Sets each service to start automatically, delayed after boot.
    /// </summary>
    public void SetDelayedStart()
    {
        foreach (var name in ServiceNames())
        {
            using var key = Registry.LocalMachine.OpenSubKey($@"SYSTEM\CurrentControlSet\Services\{name}", writable: true);
            if (key == null)
            {
                Logger.Warn("Service {0} is not installed.", name);
                continue;
            }

            key.SetValue("Start", 2, RegistryValueKind.DWord);
            key.SetValue("DelayedAutostart", 1, RegistryValueKind.DWord);
        }
    }

    /// <summary>
    /// Only the second item of each pair counts. Null or empty names are dropped, so no
    /// ServiceController is made for them.
    /// </summary>
    private string[] ServiceNames() =>
        _serviceNameProvider.Services.Select(service => service.Item2).Where(name => !string.IsNullOrEmpty(name)).ToArray();

    private void ForEachService(Action<ServiceController> action)
    {
        foreach (var name in ServiceNames())
        {
            // A name with no installed service throws InvalidOperationException at the first
            // Status read, which ends the loop. SetDelayedStart skips such names instead.
            using var service = new ServiceController(name);
            action(service);
        }
    }

    private static void ChangeStatus(ServiceController service, ServiceControllerStatus desiredStatus, Action change)
    {
        if (service.Status == desiredStatus)
        {
            return;
        }

        Logger.Info("Service {0}: {1} -> {2}", service.ServiceName, service.Status, desiredStatus);
        change();
        // A service that does not reach the status within 30 seconds throws
        // System.ServiceProcess.TimeoutException, and the services after it are left unchanged.
        service.WaitForStatus(desiredStatus, StatusTimeout);
    }
}
