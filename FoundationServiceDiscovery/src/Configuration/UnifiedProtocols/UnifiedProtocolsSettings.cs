using System.Runtime.Serialization;

namespace Foundation.ServiceDiscovery.Configuration.UnifiedProtocols
{
    /// <summary>
    ///     • Which VPN protocols connect through the unified backend, as the "unified_protocols" section
    ///       gives it; both are off until the service says otherwise.
    /// </summary>
    [DataContract]
    public sealed record UnifiedProtocolsSettings
    {
        public static readonly UnifiedProtocolsSettings Default = new UnifiedProtocolsSettings();

        [DataMember(Name = "hydra")]
        public bool HydraUnifiedEnabled { get; init; }

        [DataMember(Name = "wireguard")]
        public bool WireGuardUnifiedEnabled { get; init; }
    }

    /// <summary>
    ///     • Discovers the <see cref="UnifiedProtocolsSettings"/> section.
    /// </summary>
    internal sealed class UnifiedProtocolsSettingsDiscoverer : ServiceConfigurationDiscoverer<UnifiedProtocolsSettings>
    {
        public UnifiedProtocolsSettingsDiscoverer(IConfigurationDiscoverer configurationDiscoverer)
            : base(configurationDiscoverer)
        {
        }

        public override UnifiedProtocolsSettings DefaultConfiguration => UnifiedProtocolsSettings.Default;

        protected override SectionKey SectionKey => SectionKeys.UnifiedProtocols;
    }
}
