namespace Foundation.ServiceDiscovery
{
    /// <summary>
    ///     • The keys of the sections the product asks the configuration service for.
    /// </summary>
    public static class SectionKeys
    {
        /// <summary>• The addresses of the configuration service itself.</summary>
        public static readonly SectionKey ServiceDiscovery = SectionKey.ToSectionKey("service_discovery");

        /// <summary>• The platform's domains (sign-in, billing, device management, antivirus).</summary>
        public static readonly SectionKey AuraPlatformConfig = SectionKey.ToSectionKey("aura_platform_config");

        /// <summary>• Where and how diagnostic reports are sent.</summary>
        public static readonly SectionKey DiagnosticReports = SectionKey.ToSectionKey("diagnostic_reports");

        /// <summary>• The experiments the device takes part in.</summary>
        public static readonly SectionKey Experiments = SectionKey.ToSectionKey("experiments");

        /// <summary>• The domains of the event report backend.</summary>
        public static readonly SectionKey Gpr = SectionKey.ToSectionKey("gpr");

        /// <summary>• The suite's feature toggles.</summary>
        public static readonly SectionKey SuiteFeatures = SectionKey.ToSectionKey("suite_features");

        /// <summary>• The update wall shown to outdated versions.</summary>
        public static readonly SectionKey UpdateWall = SectionKey.ToSectionKey("update_wall");

        /// <summary>• The VPN connection template; other sections are referenced from it as "#name".</summary>
        public static readonly SectionKey Template = SectionKey.ToSectionKey("template");

        /// <summary>• The server names used in the VPN handshake.</summary>
        public static readonly SectionKey SNIs = SectionKey.ToSectionKey("snis");

        /// <summary>• The VPN traffic patterns.</summary>
        public static readonly SectionKey Patterns = SectionKey.ToSectionKey("patterns");

        /// <summary>• The VPN routes.</summary>
        public static readonly SectionKey Routes = SectionKey.ToSectionKey("routes");

        /// <summary>• The VPN TLS settings.</summary>
        public static readonly SectionKey Ssl = SectionKey.ToSectionKey("ssl");

        /// <summary>• Which VPN protocols use the unified backend.</summary>
        public static readonly SectionKey UnifiedProtocols = SectionKey.ToSectionKey("unified_protocols");

        /// <summary>• The routes of the unified backend; the template refers to them as "#unified_routes".</summary>
        public static readonly SectionKey RoutesUnified = SectionKey.ToSectionKey("unified_routes");

        /// <summary>• The domains of the partner API.</summary>
        public static readonly SectionKey PartnerApi = SectionKey.ToSectionKey("partner_api");

        /// <summary>• The WireGuard servers.</summary>
        public static readonly SectionKey WireGuardServers = SectionKey.ToSectionKey("wireguard_servers");

        /// <summary>• The IPSec servers.</summary>
        public static readonly SectionKey IPSecServers = SectionKey.ToSectionKey("ipsec_servers");
    }
}
