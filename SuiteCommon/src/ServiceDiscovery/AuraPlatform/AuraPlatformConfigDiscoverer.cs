/*
 * Links the Aura platform settings type to its configuration section so the shared discovery
 * machinery can load it, supplying an empty fallback when nothing has been discovered.
 */
using Foundation.ServiceDiscovery;
using Foundation.ServiceDiscovery.Configuration;

namespace Suite.Common.ServiceDiscovery.AuraPlatform;

internal sealed class AuraPlatformConfigDiscoverer : ServiceConfigurationDiscoverer<AuraPlatformConfig>
{
    public AuraPlatformConfigDiscoverer( IConfigurationDiscoverer configurationDiscoverer )
        : base( configurationDiscoverer ) { }

    public override AuraPlatformConfig DefaultConfiguration => AuraPlatformConfig.Default;

    /// <summary>
    /// Decides which discovered section is read into the config; the version provider below gives
    /// this key version 1.
    /// </summary>
    protected override SectionKey SectionKey => SectionKeys.AuraPlatformConfig;
}
