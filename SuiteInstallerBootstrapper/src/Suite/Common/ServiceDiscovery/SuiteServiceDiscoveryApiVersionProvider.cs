/*
 * Tells service discovery which API version to use for each section: keys in the set get V2, and
 * every other key, unknown ones included, gets V1.
 */
using Foundation.ServiceDiscovery;
using System.Collections.Generic;

namespace Suite.Common.ServiceDiscovery
{
    internal sealed class SuiteServiceDiscoveryApiVersionProvider : IServiceDiscoveryApiVersionProvider
    {
        private readonly HashSet<SectionKey> _v2Sections;

        public SuiteServiceDiscoveryApiVersionProvider()
        {
            // The set holds only SuiteFeatures; adding a key here moves that section to V2.
            _v2Sections = new HashSet<SectionKey>
            {
                SectionKeys.SuiteFeatures
            };
        }

        public ServiceDiscoveryApiVersion GetApiVersion(SectionKey sectionKey)
        {
            return _v2Sections.Contains(sectionKey)
                ? ServiceDiscoveryApiVersion.V2
                : ServiceDiscoveryApiVersion.V1;
        }
    }
}
