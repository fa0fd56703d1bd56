using System.Diagnostics.CodeAnalysis;
using Foundation.Annotations;

namespace Foundation.ServiceDiscovery
{
    /// <summary>
    ///     • The form of <see cref="IEmbeddedConfiguration.TryGetEmbeddedSection"/> that callers pass a
    ///       variable they already hold by reference; it is overwritten only when a section is found.
    /// </summary>
    public static class EmbeddedConfigurationExtensions
    {
        public static bool TryGetEmbeddedSection([NotNull] this IEmbeddedConfiguration embeddedConfiguration, SectionKey sectionKey, [NotNullWhen(true)] ref IRawSection? rawSection)
        {
            Check.NotNull(embeddedConfiguration, nameof(embeddedConfiguration));

            if (embeddedConfiguration.TryGetEmbeddedSection(sectionKey, out var section))
            {
                rawSection = section;
                return true;
            }

            return false;
        }
    }
}
