namespace Foundation.Installer.Common.ServiceDiscovery
{
    /// <summary>
    /// What the discovery query names the product by.
    /// </summary>
    public interface IServiceDiscoveryProductInfo
    {
        string Brand { get; }

        string Product { get; }

        string Version { get; }
    }
}
