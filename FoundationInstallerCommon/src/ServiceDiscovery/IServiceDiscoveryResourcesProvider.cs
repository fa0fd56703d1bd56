using System;

namespace Foundation.Installer.Common.ServiceDiscovery
{
    /// <summary>
    /// The built-in domains, used when discovery gives none.
    /// </summary>
    public interface IServiceDiscoveryResourcesProvider
    {
        Uri[] GetServiceDiscoveryDomains();

        Uri[] GetReportingDomainsPrimary();

        Uri[] GetReportingDomainsBackup();
    }
}
