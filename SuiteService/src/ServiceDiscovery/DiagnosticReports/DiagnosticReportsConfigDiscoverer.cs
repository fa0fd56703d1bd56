/*
 * Binds the diagnostic reports configuration type to its section key in the base discoverer and
 * supplies DiagnosticReportsConfig.Default as the configuration used by default.
 */
using Foundation.ServiceDiscovery;
using Foundation.ServiceDiscovery.Configuration;

namespace Suite.Service.ServiceDiscovery.DiagnosticReports;

internal sealed class DiagnosticReportsConfigDiscoverer : ServiceConfigurationDiscoverer<DiagnosticReportsConfig>
{
    public DiagnosticReportsConfigDiscoverer(IConfigurationDiscoverer configurationDiscoverer) : base(configurationDiscoverer)
    {
    }

    public override DiagnosticReportsConfig DefaultConfiguration => DiagnosticReportsConfig.Default;

    protected override SectionKey SectionKey => SectionKeys.DiagnosticReports;
}
