/*
 * Picks the service discovery API version for a section key: keys in a fixed set get V2, and every
 * other key falls back to V1.
 */
using System.Collections.Generic;
using Foundation.ServiceDiscovery;

namespace Suite.Common.ServiceDiscovery
{
    public sealed class SuiteServiceDiscoveryApiVersionProvider : IServiceDiscoveryApiVersionProvider
    {
        private readonly HashSet<SectionKey> versionedSections;
        public SuiteServiceDiscoveryApiVersionProvider()
        {
            // Only SuiteFeatures is listed, so adding a key here moves that section to V2.
            versionedSections = new HashSet<SectionKey>
                                {
                                    SectionKeys.SuiteFeatures
                                };
        }
        public ServiceDiscoveryApiVersion GetApiVersion(SectionKey sectionKey)
        {
            if (!versionedSections.Contains(sectionKey))
            {
                return ServiceDiscoveryApiVersion.V1;
            }

            return ServiceDiscoveryApiVersion.V2;
        }
    }
}
