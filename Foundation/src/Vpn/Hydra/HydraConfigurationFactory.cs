/*
 * Builds a HydraConfiguration for a VPN location by fetching a template section through service
 * discovery, filling its placeholders and keeping the raw sections it drew on. Create drives the
 * flow. CreateTemplate turns the template section into JSON, seeds it and fills in the device hash
 * and app version. CreateDictionary then fetches every section the template references and adds
 * those two built-in values. The unified-routes placeholder is filled from a discovered section or
 * from the backend mode and routes source before all remaining references are populated, and a
 * list of substituted names, shared across these steps, picks which fetched sections the
 * configuration receives.
 */
namespace Foundation.Vpn.Hydra;
using Foundation.Common.Data;
using Foundation.Common.Reactive;
using Foundation.Sdk;
using Foundation.ServiceDiscovery;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static Foundation.Common.Extensions.AssemblyExtensions;

internal sealed class HydraConfigurationFactory : IHydraConfigurationFactory
{
    private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
    private readonly IProductInstance ProductInstance;
    /// <summary>
    /// Used twice per Create: once for the single template section and once as a batch for every
    /// section the template references.
    /// </summary>
    private readonly IBatchedConfigurationDiscoverer ConfigurationDiscoverer;
    private readonly IHydraConfigurationValidator ConfigurationValidator;

    public HydraConfigurationFactory(
        IProductInstance product,
        IBatchedConfigurationDiscoverer configurationDiscoverer,
        IHydraConfigurationValidator configurationValidator)
    {
        Annotations.Check.NotNull(product, nameof(product));
        Annotations.Check.NotNull(configurationDiscoverer, nameof(configurationDiscoverer));
        Annotations.Check.NotNull(configurationValidator, nameof(configurationValidator));

        this.ProductInstance = product;
        this.ConfigurationDiscoverer = configurationDiscoverer;
        this.ConfigurationValidator = configurationValidator;
    }

    public async Task<HydraConfiguration> Create(
        VpnLocation location,
        VpnBackendMode vpnBackendMode,
        VpnRoutesSource vpnRoutesSource,
        string unifiedRoutesConfiguration,
        CancellationToken cancellationToken)
    {
        Annotations.Check.NotNull(location, nameof(location));

        try
        {
            // Asks for the template section for this location and awaits only the next value the
            // observable emits.
            var templateSection = await this.ConfigurationDiscoverer.GetObservable(SectionKeys.Template, ServiceDiscoveryReason.VirtualLocationChange, parametersBuilder =>
            {
                parametersBuilder.WithVirtualLocation(location);
            }
            ).GetNextAsync(cancellationToken).ConfigureAwait(false);

            if (templateSection.IsNull())
            {
                throw new VpnException("No build received");
            }

            // Collects the names substituted at each populate step, so they can be mapped back to
            // the raw sections that supplied them.
            var references = new List<string>();

            var template = await CreateTemplate(location, vpnBackendMode, vpnRoutesSource,
                unifiedRoutesConfiguration, templateSection, references, cancellationToken).ConfigureAwait(false);

            var (items, templates) = await CreateDictionary(template, location, cancellationToken).ConfigureAwait(false);

            // A discovered section whose name equals the unified-routes variable with its leading
            // '#' trimmed takes precedence over routes chosen from the mode and source.
            var dynamics = items.Where(p => p.Key == HydraTemplate.Variables.UnifiedRoutes.TrimStart('#'))
                .ToDictionary(p => p.Key, p => p.Value);

            if (dynamics.Count > 0)
            {
                (template, var names) = HydraTemplate.Populate(template, dynamics);
                references.AddRange(names);
            }

            // The clone leaves `template` as the pre-population version, which is handed to
            // HydraConfiguration alongside the fully populated one.
            var populatedTemplate = (JObject)template.DeepClone();

            if (dynamics.Count == 0)
            {
                // For example, in FortiUnifiedRoutes mode with source UnifiedRoutes and the
                // configuration string {"a":1}, the first property holding the placeholder becomes
                // that object.
                populatedTemplate = CreateUnifiedRoutes(template, vpnBackendMode, vpnRoutesSource, unifiedRoutesConfiguration);
            }

            if (Logger.IsTraceEnabled)
            {
                Logger.Trace(CultureInfo.InvariantCulture,
                    "The template after unified routes are populated:\n{0}",
                    populatedTemplate.ToString(Newtonsoft.Json.Formatting.None));
            }

            (populatedTemplate, var names2) = HydraTemplate.Populate(populatedTemplate, items, populateBuildInVariables: true);

            references.AddRange(names2);

            // The template section is always listed, so rawSections holds it even when nothing
            // else was referenced.
            references.Add(SectionKeys.Template.SectionName);

            // ToDictionary throws ArgumentException if two sections share a key, for example when
            // the template section also comes back among the referenced ones.
            var sectionMap = templates.Prepend(templateSection).ToDictionary(section => section.SectionKey);

            // Each recorded name must resolve to a fetched section, otherwise the indexer throws
            // KeyNotFoundException. The order follows references and repeated names are kept.
            var rawSections = references.Select(SectionKey.ToSectionKey).Select(key => sectionMap[key]).ToList();

            var hydraConfiguration = new HydraConfiguration(
                populatedTemplate,
                template,
                rawSections,
                this.ConfigurationValidator,
                TimeSpan.FromMilliseconds(2000)
            );

            return hydraConfiguration;
        }
        catch (ServiceDiscoveryException sde)
        {
            // Only ServiceDiscoveryException is wrapped. The VpnException for a missing template,
            // cancellation and other failures propagate unchanged.
            Logger.Fatal(sde, "Cannot create valid config");

            throw new VpnException("Cannot create valid config", sde);
        }
    }

    private async Task<(Dictionary<string, JToken>, IEnumerable<IRawSection>)> CreateDictionary(JObject template, VpnLocation location, CancellationToken cancellationToken)
    {
        // References are gathered from the template after the seed and built-in values were filled
        // in, so only the names still left in it are fetched.
        var references = HydraTemplate.GatherReferences(template)
            .Select(SectionKey.ToSectionKey);

        var discoverReferencesResult = await
            this.ConfigurationDiscoverer.GetAllAsync(
                references,
                ServiceDiscoveryReason.VirtualLocationChange,
                parametersBuilder =>
                {
                    parametersBuilder.WithVirtualLocation(location);
                }, cancellationToken).ConfigureAwait(false);

        // Keys are section names and values their JSON, which HydraTemplate.Populate substitutes
        // by name.
        var items = discoverReferencesResult.ToDictionary(x => x.SectionKey.SectionName, x => (JToken)x.ToJsonObject());

        // Add some build in variables
        items.Add(HydraTemplate.Variables.DeviceHash, new JValue(this.ProductInstance.DeviceHash.Value));
        // Add throws ArgumentException if a discovered section already uses one of these built-in
        // names.
        items.Add(HydraTemplate.Variables.AppVersion, new JValue(this.ProductInstance.Version.ToAppVersionInt32()));

        // The raw results are returned too, so Create can map substituted names back to their
        // sections.
        return (items, discoverReferencesResult);
    }

    private async Task<JObject> CreateTemplate(
        VpnLocation location,
        VpnBackendMode vpnBackendMode,
        VpnRoutesSource vpnRoutesSource,
        string unifiedRoutesConfiguration,
        IRawSection templateSection,
        List<string> references,
        CancellationToken cancellationToken)
    {
        var jsonObject = await templateSection.ToJsonObjectAsync(cancellationToken).ConfigureAwait(false);

        jsonObject = SetSeed(jsonObject);

        // In FortiUnifiedRoutes mode this writes the placeholder string back into its own
        // property, keeping it for the discovered-section step in Create. In FortiNetworkRoutes
        // mode the JSON is returned unchanged.
        if (vpnRoutesSource == VpnRoutesSource.IncomingVpnConfigurationRoutes)
        {
            jsonObject = CreateUnifiedRoutes(jsonObject, vpnBackendMode, vpnRoutesSource,
                unifiedRoutesConfiguration);
        }

        var items = new Dictionary<string, JToken>
        {
            [HydraTemplate.Variables.DeviceHash] = new JValue(this.ProductInstance.DeviceHash.Value),
            [HydraTemplate.Variables.AppVersion] = new JValue(this.ProductInstance.Version.ToAppVersionInt32()),
        };

        // Only the device hash and app version are available here. Any names this fills are still
        // recorded in the shared list.
        var (populated, names) = HydraTemplate.Populate(jsonObject, items);
        references.AddRange(names);

        return populated;
    }

    /// <summary>
    /// Works on a deep copy and changes at most one property: the string "_SEED_" found at path
    /// rand.seed.
    /// </summary>
    private static JObject SetSeed(JObject template)
    {
        var result = (JObject)template.DeepClone();

        foreach (var jToken in result.AllTokens())
        {
            if (jToken.Type == JTokenType.Property)
            {
                var currentProperty = (JProperty)jToken;

                if (currentProperty.Value.Type == JTokenType.String)
                {
                    var jValue = (string)(JValue)currentProperty.Value;

                    // The path "rand.seed" matches only a property named seed directly inside the
                    // top-level property rand.
                    if (currentProperty.Path == "rand.seed")
                    {
                        if (jValue == "_SEED_")
                        {
                            // Local-time ticks as an invariant decimal string, so each call gets a
                            // new seed. The loop stops at the first replacement.
                            currentProperty.Value = DateTime.Now.Ticks.ToString(CultureInfo.InvariantCulture);
                            break;
                        }
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Replaces, in a deep copy, the first property whose string value equals the unified-routes
    /// placeholder. The break means any later occurrences stay as they are.
    /// </summary>
    internal static JObject CreateUnifiedRoutes(
        JObject prototype,
        JToken routesValue)
    {
        var result = (JObject)prototype.DeepClone();

        foreach (var jToken in result.AllTokens())
        {
            if (jToken.Type == JTokenType.Property)
            {
                var currentProperty = (JProperty)jToken;

                var currentValue = currentProperty.Value;

                if (currentValue.Type == JTokenType.String)
                {
                    var jValue = (string)(JValue)currentValue;

                    if (jValue == HydraTemplate.Variables.UnifiedRoutes)
                    {
                        currentProperty.Value = routesValue;
                        break;
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Picks the routes value from the backend mode and routes source. Any combination not listed
    /// throws InvalidOperationException.
    /// </summary>
    private static JObject CreateUnifiedRoutes(JObject template, VpnBackendMode vpnBackendMode, VpnRoutesSource vpnRoutesSource, string unifiedRoutesConfiguration)
    {
        switch (vpnBackendMode)
        {
            case VpnBackendMode.FortiNetworkRoutes:
                return template;

            case VpnBackendMode.FortiUnifiedRoutes:
                JToken value;
                switch (vpnRoutesSource)
                {
                    case VpnRoutesSource.NetworkRoutes:
                        return template;

                    case VpnRoutesSource.IncomingVpnConfigurationRoutes:
                        // Writes the placeholder string back in place, so the property keeps its
                        // value for a later population.
                        value = (JValue)HydraTemplate.Variables.UnifiedRoutes;
                        break;

                    case VpnRoutesSource.UnifiedRoutes:
                        // A null configuration becomes an empty string. Otherwise the text must
                        // parse as a JSON object, or JObject.Parse throws.
                        value = (unifiedRoutesConfiguration == null) ? (JToken)string.Empty : JObject.Parse(unifiedRoutesConfiguration);
                        break;

                    default:
                        throw new InvalidOperationException();
                }

                return CreateUnifiedRoutes(template, value);

            default:
                throw new InvalidOperationException();
        }
    }
}
