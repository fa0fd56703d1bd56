/*
 * Sends a service discovery query as a JSON POST and turns the JSON reply into raw sections plus a
 * refresh interval. QuerySectionsAsync checks the query and hands the work to the HTTP channel,
 * whose callback QuerySectionsCoreAsync does the rest. That callback builds the body from the
 * query's section metadata, opens a report, sends the request through SendQueryRequestAsync and
 * parses the reply. Each returned section value is written back out to bytes and tagged with the
 * certificate-substitution flag. Failures are logged and reported, then rethrown as
 * ServiceDiscoveryException unless they are cancellations.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Foundation.Annotations;
using Foundation.Common.IO;
using Foundation.Common.Web;
using Foundation.ServiceDiscovery.Internal.Web.Reporting;
using Foundation.Tracking;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Foundation.ServiceDiscovery.Internal.Web {
    internal sealed class WebConfigurationDistributionApi : IConfigurationDistributionApi {
        private readonly ILogger                _logger;
        private readonly ICdmsHttpChannel       _httpChannel;
        private readonly ICertificateValidationContext _certificateValidationContext;
        private readonly ISdApiReportingService _reportingService;

        /// <summary>
        /// Every dependency is required; a null argument fails here rather than on first use.
        /// </summary>
        public WebConfigurationDistributionApi( ILogger<WebConfigurationDistributionApi> logger, ICdmsHttpChannel httpChannel,
                                               ICertificateValidationContext certificateValidationContext, ISdApiReportingService reportingService ) {
            Check.NotNull( logger,   nameof( logger ) );
            Check.NotNull( httpChannel, nameof( httpChannel ) );
            Check.NotNull( certificateValidationContext, nameof( certificateValidationContext ) );
            Check.NotNull( reportingService, nameof( reportingService ) );
            
            _logger  = logger;
            _httpChannel = httpChannel;
            _certificateValidationContext = certificateValidationContext;
            _reportingService      = reportingService;
        }

        public async Task<QuerySectionsResponse> QuerySectionsAsync( ServiceDiscoveryParameters parameters, ServiceDiscoveryQuery query,
                                                                    CancellationToken cancellationToken ) {
            Check.NotNull( parameters, nameof( parameters ) );
            Check.NotNull( query, nameof( query ) );
            // An empty query is refused before any HTTP work starts.
            Check.Condition( () => !query.IsEmpty, nameof( query ), "Query must not be empty" );

            // The channel supplies the HttpChannel and token to the callback, so the request is
            // built and sent only inside InvokeAsync.
            return await _httpChannel.InvokeAsync( ( channel, token ) => QuerySectionsCoreAsync( channel, parameters, query, token ),
                                                                          cancellationToken ).ConfigureAwait( false );
        }

        /// <summary>
        /// For example, V2 with a parameter "a" = "x y" yields "api/query/v2?a=x+y". With no
        /// parameters the result still ends in "?", as in "api/query?".
        /// </summary>
        private static string BuildRequestUri( ServiceDiscoveryParameters parameters ) {
            return ( parameters.ApiVersion == ServiceDiscoveryApiVersion.V2 ? "api/query/v2" : "api/query" ) + "?" +
                   string.Join( "&", parameters.Parameters.Select( pair => $"{HttpUtility.UrlEncode( pair.Key )}={HttpUtility.UrlEncode( pair.Value )}" ) );
        }

        /// <summary>
        /// Each section name becomes a property whose value is that section's serialized metadata,
        /// as in {"db": {...}}. JObject.Add throws if two keys share a section name.
        /// </summary>
        private static JObject CreateRequestBody( IEnumerable<KeyValuePair<SectionKey, SectionMetadata>> sections ) {
            var result = new JObject();

            foreach ( var pair in sections ) {
                result.Add( pair.Key.SectionName, SerializeSectionMetadata( pair.Value ) );
            }

            return result;
        }

        private static JToken SerializeSectionMetadata( SectionMetadata metadata ) {
            return JToken.FromObject( metadata );
        }

        private static async Task<RawSection> CreateRawSectionAsync( JToken   sectionValueJson, SectionKey sectionKey, SectionMetadata sectionMetadata,
                                                                                   bool     certificateSubstituted, CancellationToken cancellationToken ) {
            using ( var memoryStream = MemoryStreamManager.GetStream() ) {
                // AutoFlush pushes each write through to the memory stream, so ToArray sees the
                // whole JSON value.
                using ( var streamWriter = new StreamWriter( memoryStream ) { AutoFlush = true } ) {
                    using ( var textWriter = new JsonTextWriter( streamWriter ) ) {
                        await sectionValueJson.WriteToAsync( textWriter, cancellationToken ).ConfigureAwait( false );

                        // ToArray copies the bytes, so the section keeps its data after the stream
                        // is disposed at the end of the using blocks.
                        var section = new RawSection( sectionKey, sectionMetadata, new ReadOnlyMemory<byte>( memoryStream.ToArray() ) );
                        // Records in the section's CustomData whether the certificate was
                        // substituted for this response.
                        section.CustomData.SetInTunnel( certificateSubstituted );

                        return section;
                    }
                }
            }
        }

        private async Task<HttpChannelResponse> SendQueryRequestAsync( HttpChannel httpChannel, ServiceDiscoveryParameters parameters, JObject requestBody,
                                                                                     CancellationToken cancellationToken ) {
            var bodyStr   = requestBody.ToString( Formatting.None );
            // The content is disposed when this method leaves, while the response is handed back
            // undisposed; the caller at QuerySectionsCoreAsync owns and disposes it.
            var content      = new StringContent( bodyStr );

            using ( content ) {
                content.Headers.ContentType = MediaType.Json;
                
                var uri=new Uri( BuildRequestUri( parameters ), UriKind.Relative );

                // Logs the full body at trace level, so trace logs contain whatever metadata the
                // query sends.
                _logger.LogTrace( "Request body is:\n{requestBody}\nPOST {uri}", bodyStr, uri );
                    
                var request = httpChannel.CreateRequest( HttpMethod.Post, uri, content );
                    
                using ( request ) {
                    var response = await request.Invoke( cancellationToken ).ConfigureAwait( false );;
                    
                    // Runs before the response is returned, so the caller only parses responses
                    // that passed this status check.
                    response.EnsureSuccessStatusCode();

                    _logger.LogTrace( "SD request completed successfully" );

                    return response;
                }
            }
        }

        private async Task<QuerySectionsResponse> QuerySectionsCoreAsync( HttpChannel httpChannel, ServiceDiscoveryParameters parameters, ServiceDiscoveryQuery query,
                                                                                       CancellationToken cancellationToken ) {
            // The same JObject serves as both the report's record of the request and the body
            // actually sent. Exceptions from these two lines fall outside both try blocks and are
            // not wrapped.
            var reportRequestBody = CreateRequestBody( query.ToSectionMetadata() );
            var report = _reportingService.BeginReport( httpChannel.BaseAddress, reportRequestBody, query.Reason );

            try {
                try {
                    using ( var response = await SendQueryRequestAsync( httpChannel, parameters, reportRequestBody, cancellationToken ).ConfigureAwait( false ) ) {
                        // Read once and reused for every section and for the report, so all
                        // results from one reply carry the same flag.
                        var usedCert           = _certificateValidationContext.CertificateSubstituted;
                        var sdResponse      = await ReadResponseJsonAsync( response, cancellationToken ).ConfigureAwait( false );
                        var refreshAfterSec = sdResponse["refreshAfterSec"];
                        // Without a "refreshAfterSec" property the interval defaults to 900
                        // seconds (15 minutes). A value of 60 gives a one-minute interval.
                        var refreshAfter    = TimeSpan.FromSeconds( refreshAfterSec != null ? refreshAfterSec.Value<int>() : 900 );
                        var section         = sdResponse["section"]?.Value<JObject>();
                        // Despite its name, this list collects every parsed section, with or
                        // without a value, and becomes the response's section list.
                        var errors          = new List<IRawSection>();

                        if ( section != null ) {
                            foreach ( var sectionProperty in section.Properties() ) {
                                var sectionKey        = (SectionKey)sectionProperty.Name;
                                var sectionMetadata   = sectionProperty.Value["metadata"]?.ToObject<SectionMetadata>();
                                var sectionValueJson  = sectionProperty.Value["value"];

                                // Properties without a "metadata" object are skipped and produce
                                // no section at all.
                                if ( sectionMetadata != null ) {
                                    if ( sectionValueJson != null ) {
                                        var sectionWithValue = await CreateRawSectionAsync( sectionValueJson, sectionKey, sectionMetadata, usedCert, cancellationToken )
                                                .ConfigureAwait( false );

                                        errors.Add( sectionWithValue );
                                    }
                                    else {
                                        // Metadata with no "value" still yields a section, built
                                        // with an empty value.
                                        var sectionWithoutValue = RawSection.CreateEmptyValueSection( sectionKey, sectionMetadata );
                                        errors.Add( sectionWithoutValue );
                                    }
                                }
                            }
                        }

                        // The report receives the raw "section" object, which may be null when the
                        // reply had none.
                        report.Success( section, usedCert );

                        return new QuerySectionsResponse( refreshAfter, errors );
                    }
                }
                catch ( Exception e ) {
                    _logger.LogWarning( e, "Failed to reading response from Service Discovery" );
                    report.Error( e );

                    throw;
                }
            }
            catch ( OperationCanceledException ) {
                throw;
            }
            catch ( Exception e ) {
                // All other failures, such as HTTP errors or JSON that does not match the expected
                // shape, reach callers as ServiceDiscoveryException with the original as inner
                // exception.
                throw new ServiceDiscoveryException( e.Message, e );
            }
        }

        private static async Task<JToken> ReadResponseJsonAsync( HttpChannelResponse response, CancellationToken cancellationToken ) {
            using ( var responseStream = await response.ReadAsStreamAsync( cancellationToken ).ConfigureAwait( false ) ) {
                using ( var streamReader = new StreamReader( responseStream ) ) {
                    using ( var jsonTextReader = new JsonTextReader( streamReader ) ) {
                        // Loads the whole body as one token. Indexing it by property name in the
                        // caller assumes the root is a JSON object.
                        return await JToken.LoadAsync( jsonTextReader, cancellationToken ).ConfigureAwait( false );
                    }
                }
            }
        }
    }
}
