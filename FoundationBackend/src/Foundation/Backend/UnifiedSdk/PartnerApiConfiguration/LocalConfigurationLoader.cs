using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Foundation.Annotations;
using Foundation.ServiceDiscovery;
using Foundation.ServiceDiscovery.Internal;
using NLog;

namespace Foundation.Backend.UnifiedSdk.PartnerApiConfiguration
{
    /// <summary>
    /// Finds the partner API endpoint list. A quirked section wins over the embedded one, and
    /// built-in defaults are used when neither exists.
    /// </summary>
    internal sealed class LocalConfigurationLoader : ILocalConfigurationLoader
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        [NotNull]
        private IEmbeddedConfiguration _embeddedConfiguration;

        [NotNull]
        private IQuirkedConfiguration _quirkedConfiguration;

        /// <summary>
        /// This enables you to ship loadable apps, where you can ship hordes of sample environment files to apps, which then can be loaded at runtime via
        /// configuration files.
        /// </summary>
        /// <param name="embeddedConfiguration">Used to load common configuration files for service discovery if no overwrite is provided </param>
        /// <param name="quirkedConfiguration">Used to load configuration from the environment files of an app.</param>
        public LocalConfigurationLoader([NotNull] IEmbeddedConfiguration embeddedConfiguration, [NotNull] IQuirkedConfiguration quirkedConfiguration)
        {
            Check.NotNull(embeddedConfiguration, nameof(embeddedConfiguration));
            Check.NotNull(quirkedConfiguration, nameof(quirkedConfiguration));
            _embeddedConfiguration = embeddedConfiguration;
            _quirkedConfiguration = quirkedConfiguration;
        }

        /// <summary>
        /// Quirked configuration is checked first, so an app's environment file overrides the
        /// bundled configuration.
        /// </summary>
        private bool TryGetRawSection(SectionKey key, [NotNullWhen(true)] out IRawSection rawSection)
        {
            if (_quirkedConfiguration.TryGetQuirkedSection(key, out rawSection))
            {
                Logger.Trace("Found quirked configuration in QuirkedConfiguration");
                return true;
            }

            if (_embeddedConfiguration.TryGetEmbeddedSection(SectionKeys.PartnerApi, ref rawSection))
            {
                Logger.Trace("Falling back to embedded configuration file for environment");
                return true;
            }

            return false;
        }

        public ICollection<Uri> LoadEndpoints()
        {
            ICollection<Uri> endpoints;

            if (TryGetRawSection(SectionKeys.PartnerApi, out var rawSection))
            {
                // The endpoints are exactly the Domains of the loaded section, in the order the
                // section lists them.
                endpoints = rawSection.ToSection<ServiceDiscovery.Configuration.Partner.PartnerApi>().Value.Domains;
            }
            else
            {
                // Both configuration sources lacked the section, so the built-in defaults supply
                // the endpoints.
                endpoints = ServiceDiscovery.Configuration.Partner.PartnerApi.Default.Domains;

                Logger.Trace("Falling back to default partner api configuration");
            }

            // Every resolved endpoint is logged so the source that won can be checked at trace
            // level.
            Logger.Trace("Using next partner api endpoints : " + string.Join(", ", endpoints.Select(x => x.ToString())));
            return endpoints;
        }
    }
}
