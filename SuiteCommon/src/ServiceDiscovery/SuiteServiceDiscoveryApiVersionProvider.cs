/*
 * Maps each discovery section to the API version used to fetch it, with only the sections listed
 * in the set using version 2.
 */
using System.Collections.Generic;
using Foundation.ServiceDiscovery;

namespace Suite.Common.ServiceDiscovery;

internal sealed class SuiteServiceDiscoveryApiVersionProvider : IServiceDiscoveryApiVersionProvider
{
    private readonly HashSet<SectionKey> _v2Sections;

    public SuiteServiceDiscoveryApiVersionProvider() {
        _v2Sections = new HashSet<SectionKey>
        {
            SectionKeys.SuiteFeatures
        };
    }

    /// <summary>
    /// SuiteFeatures yields Version2; any other key, such as the Aura platform section, falls
    /// through to Version1.
    /// </summary>
    public ServiceDiscoveryApiVersion GetApiVersion( SectionKey sectionKey ) {
        if ( !_v2Sections.Contains( sectionKey ) ) {
            return ServiceDiscoveryApiVersion.Version1;
        }

        return ServiceDiscoveryApiVersion.Version2;
    }
}
