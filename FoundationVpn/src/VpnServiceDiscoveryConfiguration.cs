using System;
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;
using Foundation.ServiceDiscovery;

namespace Foundation.Vpn
{
    /// <summary>
    /// Which configuration sections a connection was built from, for reporting.
    /// </summary>
    public sealed record VpnServiceDiscoveryConfiguration
    {
        public IReadOnlyList<SectionKey> Sections { get; init; } = Array.Empty<SectionKey>();

        /// <summary>
        /// The section the routes came from; null when none did.
        /// </summary>
        public SectionKey RoutesSection { get; init; }

        /// <summary>
        /// True when the configuration came through unified service discovery.
        /// </summary>
        public bool UnifiedSd { get; init; }

        public static VpnServiceDiscoveryConfiguration Create([NotNull] IReadOnlyCollection<IRawSection> sources, SectionKey routesSection)
        {
            Check.NotNull(sources, nameof(sources));

            var sections = sources.Select(source => source.SectionKey).ToArray();

            return new VpnServiceDiscoveryConfiguration
            {
                Sections = sections,
                RoutesSection = sections.Contains(routesSection) ? routesSection : null
            };
        }
    }
}
