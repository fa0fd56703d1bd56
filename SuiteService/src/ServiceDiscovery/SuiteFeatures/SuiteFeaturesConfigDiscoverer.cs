using Foundation.ServiceDiscovery;
using Foundation.ServiceDiscovery.Configuration;

namespace Suite.Service.ServiceDiscovery.SuiteFeatures;

/// <summary>
/// A service configuration discoverer implementation to support discovering the <see cref="SuiteFeaturesConfig"/>.
/// </summary>
internal sealed class SuiteFeaturesConfigDiscoverer : ServiceConfigurationDiscoverer<SuiteFeaturesConfig>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="SuiteFeaturesConfigDiscoverer"/> class.
    /// </summary>
    public SuiteFeaturesConfigDiscoverer(IConfigurationDiscoverer configurationDiscoverer)
        : base(configurationDiscoverer)
    {
    }

    /// <inheritdoc />
    public override SuiteFeaturesConfig DefaultConfiguration => new();

    /// <inheritdoc />
    protected override SectionKey SectionKey => SectionKeys.SuiteFeatures;
}
