/*
 * Fetches named configuration sections from service-discovery endpoints. Sections are grouped by
 * the API version each one maps to, and each group is posted as one JSON request. Each group tries
 * the configured domains in order until one answers with a body that passes inspection. Every
 * group must succeed, or the whole call fails. The group responses are then merged into a single
 * JObject.
 */
#region

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common.Extensions;
using Foundation.Installer.Common.Logging;
using Foundation.ServiceDiscovery;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

#endregion

namespace Foundation.Installer.Common.ServiceDiscovery
{
    internal sealed class WebDiscoveryService : IWebDiscoveryService
    {
        /// <summary>
        /// Used only to send requests; it is never disposed in this class.
        /// </summary>
        private readonly HttpClient _client;
        private readonly ILogger _logger;
        private readonly IServiceDiscoveryProductInfo _serviceDiscoveryProductInfo;
        private readonly IServiceDiscoveryResourcesProvider _serviceDiscoveryResourcesProvider;
        private readonly IServiceDiscoveryApiVersionProvider _serviceDiscoveryApiVersionProvider;

        public WebDiscoveryService(
            ILogger logger,
            HttpClient client,
            IServiceDiscoveryProductInfo serviceDiscoveryProductInfo,
            IServiceDiscoveryResourcesProvider serviceDiscoveryResourcesProvider,
            IServiceDiscoveryApiVersionProvider serviceDiscoveryApiVersionProvider
        )
        {
            _client = Check.NotNull(client, nameof(client));

            _logger = Check.NotNull(logger, nameof(logger));

            _serviceDiscoveryProductInfo = Check.NotNull(serviceDiscoveryProductInfo, nameof(serviceDiscoveryProductInfo));

            _serviceDiscoveryResourcesProvider = Check.NotNull(serviceDiscoveryResourcesProvider, nameof(serviceDiscoveryResourcesProvider));

            _serviceDiscoveryApiVersionProvider = Check.NotNull(serviceDiscoveryApiVersionProvider, nameof(serviceDiscoveryApiVersionProvider));
        }

        public async Task<JObject> RequestSections(params string[] sections)
        {
            _logger.Log(nameof(RequestSections));

            // The domain list is read here and read again for each section group.
            if (_serviceDiscoveryResourcesProvider.GetServiceDiscoveryDomains().IsEmpty())
            {
                throw new InvalidOperationException("ServiceDiscoveryEndpoints is empty");
            }

            if (sections.Length == 0)
            {
                throw new ArgumentException("Sections list is empty");
            }

            // GroupBy is lazy, so the grouping runs once in the loop and again for Count() below,
            // calling GetApiVersion for every section each time; for example, sections a and c
            // mapped to V2 and b mapped to V1 give two groups and two requests.
            var sectionGroups = sections.GroupBy(p => _serviceDiscoveryApiVersionProvider.GetApiVersion(SectionKey.ToSectionKey(p)));

            // Holds one response per API version; a group key appears only once, so Add never
            // collides.
            var responses = new Dictionary<ServiceDiscoveryApiVersion, JObject>();

            foreach (var sectionGroup in sectionGroups)
            {
                // Domains are tried in order; the first success ends the loop for this group, and
                // a failure is logged before the next domain is tried.
                foreach (var domainUri in _serviceDiscoveryResourcesProvider.GetServiceDiscoveryDomains())
                {
                    // The relative query is resolved against the domain URI by standard
                    // relative-URI rules, so it replaces whatever follows the domain's last slash.
                    var requestUri = new Uri(domainUri, BuildQuery(sectionGroup.Key, string.Empty));

                    try
                    {
                        var response = await RequestSectionsInternal(requestUri, sectionGroup.ToArray()).ConfigureAwait(false);

                        // Logs the full section list, not only this group's sections.
                        _logger.Log("Requested sections: {0}", string.Join(";", sections));

                        responses.Add(sectionGroup.Key, response);

                        break;
                    }
                    catch (Exception exception)
                    {
                        _logger.Log("Unable to fetch sections from {0}: {1}", requestUri, exception);
                    }
                }
            }

            // For example, two groups with only one response (one group failed on every domain)
            // throws here, and the successful response is discarded.
            if (responses.Count != sectionGroups.Count())
            {
                throw new InvalidOperationException("Unable to RequestSections");
            }

            // The other responses are merged into the first enumerated one, which is changed in
            // place and returned; Json.NET's default merge combines objects property by property
            // and concatenates arrays.
            var responseFirst = responses.First().Value;

            for (var i = 1; i < responses.Count; ++i)
            {
                responseFirst.Merge(responses.Values.ElementAt(i));
            }

            return responseFirst;
        }

        [NotNull]
        private static HttpContent CreateContent([NotNull] JToken document)
        {
            // Sends compact JSON in UTF-8 with the application/json media type.
            return new StringContent(document.ToString(Formatting.None), Encoding.UTF8, "application/json");
        }

        private static void InspectContent(
            IEnumerable<string> requestedSections,
            [NotNull] JObject response
        )
        {
            // A valid reply looks like {"sections":{"name":{"meta":...,"value":...}}}; without a
            // top-level "sections" object, the whole reply is rejected.
            if (!(response["sections"] is JObject content))
            {
                throw new FormatException($"Response did not contain 'sections'");
            }

            foreach (var requestSection in requestedSections)
            {
                if (!(content[requestSection] is JObject section))
                {
                    throw new FormatException($"Response did not contain section '{requestSection}'");
                }

                // Each requested section needs both properties; a section with only "value" fails
                // the request.
                if (!section.ContainsKey("meta") || !section.ContainsKey("value"))
                {
                    throw new FormatException($"'meta' or 'value' property is not found in section '{requestSection}'");
                }
            }
        }

        [NotNull]
        private string BuildQuery(ServiceDiscoveryApiVersion apiVersion, string vl)
        {
            // V2 maps to the v2 path; every other version uses v1.
            var endpoint = apiVersion == ServiceDiscoveryApiVersion.V2 ? "v2/sdapi" : "v1/sdapi";

            // For example, V1 with brand B, product P and version 1.0 gives
            // "v1/sdapi?platform=windows&brand=B&product=P&channel=&version=1.0&hash=&vl=&package=";
            // the values are inserted without URL escaping.
            return $"{endpoint}?" + $"platform=windows" + $"&brand={_serviceDiscoveryProductInfo.Brand}" + $"&product={_serviceDiscoveryProductInfo.Product}" + $"&channel={string.Empty}" + $"&version={_serviceDiscoveryProductInfo.Version}" + $"&hash={string.Empty}" + $"&vl={vl}" + $"&package={string.Empty}";
        }

        [NotNull]
        private async Task<JObject> RequestSectionsInternal(
            [NotNull] Uri requestUri,
            params string[] sections
        )
        {
            // The body is an object with one empty object per section name, for example
            // {"a":{},"b":{}}; names within a group must be distinct, because JObject.Add rejects
            // a repeated property.
            var requestDocument = new JObject();

            foreach (var s in sections)
            {
                requestDocument.Add(s, new JObject());
            }

            var content = CreateContent(requestDocument);

            // The status code is not read: any body is parsed and inspected, so an unusable reply
            // fails there. Exceptions from PostAsync itself fall outside the try below and
            // propagate unwrapped.
            using (var response = await _client.PostAsync(requestUri, content).ConfigureAwait(false))
            {
                try
                {
                    string contentString;

                    using (var stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                    {
                        using (var streamReader = new StreamReader(stream, Encoding.UTF8))
                        {
                            // The whole body is read into a string first, then parsed from memory.
                            contentString = await streamReader.ReadToEndAsync().ConfigureAwait(false);

                            // Turning off date parsing keeps date-like strings as plain strings,
                            // so values come back exactly as sent.
                            using (var reader = new JsonTextReader(new StringReader(contentString))
                            {
                                DateParseHandling = DateParseHandling.None
                            })
                            {
                                // A top-level JSON value that is not an object makes this cast
                                // throw, which the catch below wraps.
                                var jObject = (JObject) await JToken.LoadAsync(reader).ConfigureAwait(false);

                                InspectContent(sections, jObject);

                                return jObject;
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Adds the request URI and the request body to the wrapped exception so the
                    // failing request can be identified in logs.
                    var requestBody = string.Format(CultureInfo.InvariantCulture, "Query URI: {0} '{1}'", requestUri, requestDocument.ToString(Formatting.None));

                    throw new Exception($"Unable to {nameof(RequestSectionsInternal)}. Request: '{requestBody}'", exception);
                }
            }
        }
    }
}
