namespace Suite.Installer.Cleanup.Service
{
    /// <summary>
    /// Removes a service's registration from the registry.
    /// </summary>
    public interface IRegistryServiceRemover
    {
        bool DeleteService(string serviceName);
    }
}
