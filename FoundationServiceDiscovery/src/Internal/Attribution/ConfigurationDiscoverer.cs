/*
 * Three decorators wrap the cache, embedded and quirked section sources. When the wrapped source
 * returns a section, each decorator records in the section's CustomData which source it came from.
 * A miss is passed through as false without tagging anything, and the out value stays whatever the
 * wrapped source set. Cache updates and clears go straight to the wrapped cache without change.
 */
using Foundation.Annotations;

namespace Foundation.ServiceDiscovery.Internal.Attribution
{
    internal sealed class SectionSourceAttributionCacheDecorator : IServiceDiscoveryCache
    {
        private readonly IServiceDiscoveryCache cacheDecorator;
        public SectionSourceAttributionCacheDecorator(IServiceDiscoveryCache serviceDiscoveryCache)
        {
            Check.NotNull(serviceDiscoveryCache, nameof(serviceDiscoveryCache));
            this.cacheDecorator = serviceDiscoveryCache;
        }

        public bool TryGetCachedSection(SectionKey sectionKey, ServiceDiscoveryParameters parameters, out IRawSection section)
        {
            // The section is tagged only when the inner cache reports a hit, because on a miss the
            // out section cannot be relied on.
            if (this.cacheDecorator.TryGetCachedSection(sectionKey, parameters, out section))
            {
                // This mutates the section object the cache returned, so the source tag is visible
                // to anyone else holding that instance.
                section.CustomData.SetSource(nameof(SectionSource.LastSectionCache));
                return true;
            }

            return false;
        }

        public void UpdateCache(SectionKey sectionKey, ServiceDiscoveryParameters parameters, IRawSection section)
        {
            // Updates are forwarded unchanged, so attribution affects only what reads return.
            this.cacheDecorator.UpdateCache(sectionKey, parameters, section);
        }

        public void ClearCache(SectionKey sectionKey, ServiceDiscoveryParameters parameters)
        {
            this.cacheDecorator.ClearCache(sectionKey, parameters);
        }
    }

    internal sealed class SectionSourceAttributionEmbeddedConfigurationDecorator : IEmbeddedConfiguration
    {
        private readonly IEmbeddedConfiguration embeddedConfigurationDecorator;
        public SectionSourceAttributionEmbeddedConfigurationDecorator(IEmbeddedConfiguration embeddedConfiguration)
        {
            Check.NotNull(embeddedConfiguration, nameof(embeddedConfiguration));
            this.embeddedConfigurationDecorator = embeddedConfiguration;
        }

        public bool TryGetEmbeddedSection(SectionKey sectionKey, out IRawSection rawSection)
        {
            // The embedded-source decorator follows the same rule as the cache decorator: it tags
            // the section only after a successful lookup.
            if (this.embeddedConfigurationDecorator.TryGetEmbeddedSection(sectionKey, out rawSection))
            {
                rawSection.CustomData.SetSource(nameof(SectionSource.Embedded));
                return true;
            }

            return false;
        }
    }

    internal sealed class SectionSourceAttributionQuirkedConfigurationDecorator : IQuirkedConfiguration
    {
        private readonly IQuirkedConfiguration quirkedConfigurationDecorator;

        public SectionSourceAttributionQuirkedConfigurationDecorator(IQuirkedConfiguration quirkedConfiguration)
        {
            Check.NotNull(quirkedConfiguration, nameof(quirkedConfiguration));
            this.quirkedConfigurationDecorator = quirkedConfiguration;
        }

        public bool TryGetQuirkedSection(SectionKey sectionKey, out IRawSection rawSection)
        {
            if (this.quirkedConfigurationDecorator.TryGetQuirkedSection(sectionKey, out rawSection))
            {
                // A quirked section gets its own source name, so it can be told apart from
                // embedded and cached sections.
                rawSection.CustomData.SetSource(nameof(SectionSource.Quirked));
                return true;
            }

            return false;
        }
    }
}
