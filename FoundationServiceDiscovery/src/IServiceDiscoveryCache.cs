/*
 * Every cache operation takes both a section key and discovery parameters.
 */
using System.Diagnostics.CodeAnalysis;

namespace Foundation.ServiceDiscovery
{
    public interface IServiceDiscoveryCache
    {
        /// <summary>
        /// NotNullWhen(true) tells nullable analysis that section is non-null whenever this returns
        /// true.
        /// </summary>
        bool TryGetCachedSection(SectionKey sectionKey, ServiceDiscoveryParameters parameters, [NotNullWhen(true)] out IRawSection section);
        void UpdateCache(SectionKey sectionKey, ServiceDiscoveryParameters parameters, IRawSection section);
        void ClearCache(SectionKey sectionKey, ServiceDiscoveryParameters parameters);
    }
}
