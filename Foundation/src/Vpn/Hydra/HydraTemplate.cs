using System;
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;
using Newtonsoft.Json.Linq;

namespace Foundation.Vpn.Hydra
{
    /// <summary>
    /// A Hydra configuration template refers to sections and variables by string values "#name";
    /// populating replaces such a value with the section's or variable's JSON.
    /// </summary>
    internal static class HydraTemplate
    {
        private const char ReferencePrefix = '#';
        private const string TransportObject = "transport";

        public static class Variables
        {
            /// <summary>Placeholder of the unified routes.</summary>
            public const string UnifiedRoutes = "#unified_routes";

            public const string DeviceHash = "device_hash";

            public const string AppVersion = "app_version";
        }

        private static readonly HashSet<string> BuiltInVariables = new HashSet<string>(StringComparer.Ordinal) { Variables.DeviceHash, Variables.AppVersion };

        /// <summary>
        /// The object that describes the transport; created when the configuration has none.
        /// </summary>
        public static JObject GetTransportObject([NotNull] JObject configuration)
        {
            Check.NotNull(configuration, nameof(configuration));

            if (!(configuration[TransportObject] is JObject transport))
            {
                transport = new JObject();
                configuration[TransportObject] = transport;
            }

            return transport;
        }

        /// <summary>
        /// Names of the sections the template refers to, each once; variables are not sections.
        /// </summary>
        public static IEnumerable<string> GatherReferences([NotNull] JObject template)
        {
            Check.NotNull(template, nameof(template));

            return Placeholders(template)
                .Select(value => NameOf((string)value))
                .Where(name => !BuiltInVariables.Contains(name) && name != NameOf(Variables.UnifiedRoutes))
                .Distinct(StringComparer.Ordinal)
                .ToArray();
        }

        /// <summary>
        /// A copy of the template with every placeholder that names an item replaced by the item;
        /// also returns the names of the sections (not the variables) that were used. With
        /// populateBuildInVariables, variables written inside longer strings are replaced as well.
        /// </summary>
        public static (JObject, IEnumerable<string>) Populate([NotNull] JObject template, [NotNull] IReadOnlyDictionary<string, JToken> items, bool populateBuildInVariables = false)
        {
            Check.NotNull(template, nameof(template));
            Check.NotNull(items, nameof(items));

            var result = (JObject)template.DeepClone();
            var used = new List<string>();

            foreach (var value in Placeholders(result).ToArray())
            {
                var name = NameOf((string)value);
                if (items.TryGetValue(name, out var item) || items.TryGetValue(ReferencePrefix + name, out item))
                {
                    value.Replace(item.DeepClone());
                    if (!BuiltInVariables.Contains(name))
                    {
                        used.Add(name);
                    }
                }
            }

            if (populateBuildInVariables)
            {
                foreach (var value in result.Descendants().OfType<JValue>().Where(v => v.Type == JTokenType.String).ToArray())
                {
                    var text = (string)value;
                    foreach (var variable in BuiltInVariables.Where(items.ContainsKey))
                    {
                        text = text.Replace(ReferencePrefix + variable, items[variable].ToString());
                    }

                    value.Value = text;
                }
            }

            return (result, used.Distinct(StringComparer.Ordinal).ToArray());
        }

        private static IEnumerable<JValue> Placeholders(JContainer token) =>
            token.Descendants().OfType<JValue>().Where(v => v.Type == JTokenType.String && ((string)v).Length > 1 && ((string)v)[0] == ReferencePrefix);

        private static string NameOf(string placeholder) => placeholder.TrimStart(ReferencePrefix);
    }

    /// <summary>
    /// Keys of the transport object.
    /// </summary>
    internal static class TransportKey
    {
        public const string Authorization = "auth";
    }

    /// <summary>
    /// Shape of the routing part of a Hydra configuration: RoutingRules.RoutingRules[].Ranges[][].Fields[].
    /// </summary>
    internal sealed class RoutingConfiguration
    {
        public IList<RoutingRule> RoutingRules { get; set; }
    }

    internal sealed class RoutingRule
    {
        public IList<IList<Range>> Ranges { get; set; }
    }

    internal sealed class Range
    {
        public IList<string> Fields { get; set; }
    }
}
