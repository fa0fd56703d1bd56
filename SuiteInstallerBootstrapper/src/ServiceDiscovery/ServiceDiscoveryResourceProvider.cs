/*
 * Serves the generated resource class's fixed discovery, primary reporting and backup reporting
 * address arrays through the provider interface; each getter returns the same shared static array,
 * not a copy.
 */
using System;
using Foundation.Installer.Common.ServiceDiscovery;

namespace Suite.Installer.Bootstrapper.ServiceDiscovery;

internal sealed class ServiceDiscoveryResourceProvider : IServiceDiscoveryResourcesProvider
{
    public Uri[] GetServiceDiscoveryDomains()
    {
        return ServiceDiscoveryResource.ServiceDiscoveryDomains;
    }

    public Uri[] GetReportingDomainsPrimary()
    {
        return ServiceDiscoveryResource.ReportingDomainsPrimary;
    }

    public Uri[] GetReportingDomainsBackup()
    {
        return ServiceDiscoveryResource.ReportingDomainsBackup;
    }
}
