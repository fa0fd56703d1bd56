#pragma warning disable CS0162 // Unreachable code detected

using System;
using System.CodeDom.Compiler;

namespace Suite.Installer.Bootstrapper.ServiceDiscovery
{
    [GeneratedCode("Microsoft.VisualStudio.TextTemplating.Sdk.Host", "17.0.0.0")]
    public static class ServiceDiscoveryResource
    {
        public static readonly Uri[] ServiceDiscoveryDomains = new Uri[] { new Uri("https://discovery1.example"), new Uri("https://discovery2.example"), new Uri("https://discovery3.example"), new Uri("https://discovery4.example"), new Uri("https://discovery5.example") };
 public static readonly Uri[] ReportingDomainsPrimary = new Uri[] { new Uri("https://reporting.example") };
 public static readonly Uri[] ReportingDomainsBackup = new Uri[] { new Uri("https://reporting-backup1.example"), new Uri("https://reporting-backup2.example"), new Uri("https://reporting-backup3.example") };
    }
}
