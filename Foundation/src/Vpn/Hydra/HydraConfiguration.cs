/*
 * Wraps a Hydra JSON configuration together with the raw sections it was built from, an optional
 * template, a section validator and an RPC timeout. The authorization string is read from and
 * written to the configuration's transport object in place, so later serialisation includes any
 * value set. Routing rules are walked lazily to yield the IP addresses they contain, and
 * service-discovery content is built from the source sections. Validate checks each source section
 * and throws on the first one the validator rejects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Foundation.Annotations;
using Foundation.ServiceDiscovery;
using Newtonsoft.Json.Linq;

namespace Foundation.Vpn.Hydra
{
    sealed class HydraConfiguration
    {
        /// <summary>
        /// Shared mutable JSON: the AuthorizationString setter edits it directly, and ToString and
        /// GetRoutesAddresses read its current state.
        /// </summary>
        private readonly JObject configuration;
        private readonly IReadOnlyCollection<IRawSection> sources;
        private readonly JObject template;
        private readonly IHydraConfigurationValidator configurationValidator;
        private readonly TimeSpan rpcTimeout;

        public HydraConfiguration([NotNull] JObject configuration,
                                  [CanBeNull] JObject template,
                                  [NotNull] IReadOnlyCollection<IRawSection> source,
                                  [NotNull] IHydraConfigurationValidator configurationValidator,
                                  TimeSpan rpcTimeout)
        {
            Check.NotNull(configuration, nameof(configuration));
            Check.NotNull(source, nameof(source));
            Check.NotNull(configurationValidator, nameof(configurationValidator));

            this.configuration = configuration;
            this.sources = source;
            // Only parameter not passed through Check.NotNull, matching its CanBeNull annotation.
            this.template = template;
            this.configurationValidator = configurationValidator;
            this.rpcTimeout = rpcTimeout;
        }

        public TimeSpan RpcTimeout => this.rpcTimeout;

        public string AuthorizationString
        {
            get
            {
                var jToken = HydraTemplate.GetTransportObject(this.configuration)[TransportKey.Authorization];

                // A missing Authorization key or a JSON null both give an empty string rather than
                // null.
                return jToken?.Value<string>() ?? string.Empty;
            }

            set => HydraTemplate.GetTransportObject(this.configuration)[TransportKey.Authorization] = value;
        }

        public UnifiedSDK.Core.Model.Credentials ProvideResult { get; internal set; }

        public VpnServiceDiscoveryConfiguration CreateServiceDiscoveryContent()
        {
            // The `with` expression copies the record created from the sources and the Routes key,
            // setting only UnifiedSd to true.
            return VpnServiceDiscoveryConfiguration.Create(this.sources, SectionKeys.Routes) with
            {
                UnifiedSd = true
            };
        }

        public IEnumerable<IPAddress> GetRoutesAddresses()
        {
            // Walks configuration["RoutingRules"]["RoutingRules"], then each rule's "Ranges",
            // whose entries each hold ranges, then each range's "Fields"; a missing level yields
            // nothing instead of throwing. Being an iterator, it reads the configuration only when
            // enumerated.
            foreach (var rule in this.configuration[nameof(RoutingConfiguration.RoutingRules)]
                                     ?[nameof(RoutingConfiguration.RoutingRules)]
                                     ?.Values() ?? Enumerable.Empty<JToken>())
            {
                foreach (var ranges in rule[nameof(RoutingRule.Ranges)]?.Values() ?? Enumerable.Empty<JToken>())
                {
                    foreach (var range in ranges.Values())
                    {
                        foreach (var field in range[nameof(Range.Fields)]?.Values() ?? Enumerable.Empty<JToken>())
                        {
                            if (IPAddress.TryParse(field.Value<string>(), out var address))
                            {
                                yield return address;
                            }
                        }
                    }
                }
            }
        }

        public void Validate()
        {
            foreach (var section in this.sources)
            {
                // Stops at the first rejected section, so later sections are not checked; the
                // exception message names that section's key.
                if (!this.configurationValidator.ValidateSection(section))
                {
                    throw new VpnConfigurationException(FormattableString.Invariant($"Invalid or non-existing section {section.SectionKey}"));
                }
            }
        }

        public string ToString(bool prettyPrint)
        {
            return this.configuration.ToString(prettyPrint ? Newtonsoft.Json.Formatting.Indented : Newtonsoft.Json.Formatting.None);
        }

        public string GetTemplate(bool prettyPrint)
        {
            // Formatting.Indented gives multi-line output, Formatting.None a single compact line.
            return this.template.ToString(prettyPrint ? Newtonsoft.Json.Formatting.Indented : Newtonsoft.Json.Formatting.None);
        }
    }
}
