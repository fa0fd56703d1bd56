using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Foundation.ServiceDiscovery.Internal.Embedded
{
    [GeneratedCode("Microsoft.VisualStudio.TextTemplating.Sdk.Host", "17.0.0.0")]
    internal static class ServiceDiscoveryResource
    {
        public static IDictionary<string, EmbeddedSection> Sections = new Dictionary<string, EmbeddedSection>(StringComparer.OrdinalIgnoreCase)
        {
            ["LegalEntityLegislation"] = new EmbeddedSection(new EmbeddedSectionMetadata("legal_entity_legislation", "{\"Id\":\"legal_entity_legislation\"}"), "[{\"alternative\":\"Foundation\",\"name\":\"GG\"}]"),
            ["GDPRCountrySpecialtiesCollection"] = new EmbeddedSection(new EmbeddedSectionMetadata("gdpr_country_specialties_collection", "{\"Id\":\"gdpr_country_specialties_collection\"}"), "{\"AL\":\"FNDTN\",\"AM\":\"FNDTN\",\"AT\":\"FNDTN\",\"AX\":\"FNDTN\",\"BA\":\"FNDTN\"}"),
            ["IdentityServiceEndpoints"] = new EmbeddedSection(new EmbeddedSectionMetadata("identity_service_endpoints", "{\"Id\":\"identity_service_endpoints\"}"), "null"),
        };

        internal sealed class EmbeddedSection
        {
            private readonly EmbeddedSectionMetadata _metadata;
            private readonly string _value;

            public EmbeddedSection(EmbeddedSectionMetadata metadata, string value)
            {
                _metadata = metadata;
                _value = value;
            }

            public EmbeddedSectionMetadata Metadata => _metadata;
            public string Value => _value;
        }

        internal sealed class EmbeddedSectionMetadata
        {
            private readonly string _key;
            private readonly string _token;

            public EmbeddedSectionMetadata(string key, string token)
            {
                _key = key;
                _token = token;
            }

            public string Key => _key;
            public string Token => _token;
        }

        internal sealed class EmbeddedConfiguration : IEmbeddedConfiguration
        {
            public bool TryGetEmbeddedSection(SectionKey sectionKey, out IRawSection rawSection)
            {
                Check.NotNull(sectionKey, nameof(sectionKey));

                // The table is keyed by generated names; a section is found by its metadata key,
                // which is its name on the wire.
                var embeddedSection = Sections.Values.FirstOrDefault(section => string.Equals(section.Metadata.Key, sectionKey.SectionName, StringComparison.OrdinalIgnoreCase));

                if (embeddedSection != null)
                {
                    var metadata = JObject.Parse(embeddedSection.Metadata.Token).ToObject<SectionMetadata>();

                    if (metadata?.Id != null)
                    {
                        rawSection = new RawSection(sectionKey, metadata, new Memory<byte>(System.Text.Encoding.UTF8.GetBytes(embeddedSection.Value)));
                        return true;
                    }
                }

                rawSection = null;
                return false;
            }
        }
    }
}
