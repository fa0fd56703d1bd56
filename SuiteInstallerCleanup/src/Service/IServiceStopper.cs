using System.ServiceProcess;

namespace Suite.Installer.Cleanup.Service
{
    /// <summary>
    /// Stops a Windows service and, if needed, its process.
    /// </summary>
    public interface IServiceStopper
    {
        void StopService(string serviceName);

        void StopService(ServiceController service);
    }
}
