/*
 * Collects telemetry properties for each authentication attempt and sends them as one event
 * through the injected event tracker. BeginOperation registers a property bag keyed by the attempt
 * ID and starts its timer. OperationInvoked merges in details of each backend call tagged with
 * that ID. EndOperation adds the outcome, records any exception not already captured, fills in a
 * fallback duration, tracks the event and drops the entry. The per-attempt lookup throws for IDs
 * that were never begun, so BeginOperation must come before the other two calls for a given ID.
 * ReportGeneralError and ReportRoutesConfiguration send standalone events that bypass the
 * per-attempt store.
 */
namespace Foundation.UnifiedAuthentication.Tracking
{
    using Foundation.Annotations;
    using Foundation.Backend.Common;
    using Foundation.Common;
    using Foundation.Common.Rpc.Authentication.Vpn;
    using Foundation.Common.Serialization;
    using Foundation.Common.Web;
    using Foundation.Tracking;
    using Foundation.UnifiedApi;
    using Foundation.UnifiedApi.Rpc;
    using Foundation.Vpn;
    using Foundation.Vpn.Identity;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using global::Backend.UserApi.Responses;
    using UnifiedSDK.Core.Model.Extensions;
    using UnifiedSDK.Tunnel.Model.Exceptions;
    using UnifiedSDK.Tunnel.Model.Extensions;
    using Protocol = Foundation.Vpn.Identity.Protocol;

    /// <summary>
    /// Mutable property bag plus timer for one authentication attempt; every access to the
    /// dictionary happens under a lock on the dictionary itself.
    /// </summary>
    internal sealed class OperationTrackingData
    {
        private readonly Dictionary<string, object> data;
        private readonly Stopwatch stopwatch;

        public OperationTrackingData()
        {
            // Ordinal comparison keeps keys case-sensitive, so "exception" and "Exception" would
            // be distinct entries.
            this.data = new Dictionary<string, object>(StringComparer.Ordinal);
            this.stopwatch = new Stopwatch();
        }

        public Stopwatch DurationStopwatch => this.stopwatch;

        /// <summary>
        /// Returns the dictionary itself rather than a copy, so values written by SetData after
        /// this call are visible to the caller; the lock covers only the moment of return.
        /// </summary>
        public IReadOnlyDictionary<string, object> ToPropertyBag()
        {
            lock (this.data)
            {
                return this.data;
            }
        }

        public void SetData(string key, object value)
        {
            lock (this.data)
            {
                // The indexer overwrites an existing value, which is what lets later steps in the
                // service replace defaults such as execution_result.
                this.data[key] = value;
            }
        }

        public bool HasData(string key)
        {
            lock (this.data)
            {
                return this.data.ContainsKey(key);
            }
        }
    }

    internal sealed class UnifiedAuthenticationTrackingService : IUnifiedAuthenticationTrackingService
    {
        /// <summary>
        /// Holds one entry per attempt, from BeginOperation until the end of InternalEndOperation;
        /// every read and write of the map is done under a lock on the map.
        /// </summary>
        private readonly Dictionary<UnifiedAuthenticationAttemptID, OperationTrackingData> operationsById;
        private readonly IEventTracker eventTracker;

        public UnifiedAuthenticationTrackingService(IEventTracker eventTracker)
        {
            this.operationsById = new Dictionary<UnifiedAuthenticationAttemptID, OperationTrackingData>();
            this.eventTracker = Check.NotNull(eventTracker, nameof(eventTracker));
        }

        /// <summary>
        /// Maps the event type to the event name sent to the tracker; any value not listed throws
        /// InvalidOperationException.
        /// </summary>
        private static string GetEventName(TrackingEventType e)
        {
            return e switch
            {
                TrackingEventType.Auth => "auth",
                TrackingEventType.PartnerStatus => "partner_status",
                TrackingEventType.VpnRoutes => "vpn_routes",
                _ => throw new InvalidOperationException(),
            };
        }

        private static string GetAuthenticationMethodName(VpnAuthenticationMethod e)
        {
            return e switch
            {
                VpnAuthenticationMethod.Password => "password",
                VpnAuthenticationMethod.Default => "default",
                _ => throw new InvalidOperationException(),
            };
        }

        /// <summary>
        /// Ensures a resource path starts with a dot: "auth" becomes ".auth", ".auth" is returned
        /// unchanged and null stays null.
        /// </summary>
        private static string Normalize(string resource)
        {
            if (resource == null)
            {
                return null;
            }

            if (resource.StartsWith("."))
            {
                return resource;
            }
            else
            {
                return "." + resource;
            }
        }

        /// <summary>
        /// Marks the call outcome: execution_result is 0 with no exception, otherwise 1 with the
        /// formatted text stored under "exception", which later stops InternalEndOperation from
        /// recording an exception again.
        /// </summary>
        private static void SetPartnerConnectionResult(Exception exception, OperationTrackingData d)
        {
            int executionResult = 0;
            if (exception != null)
            {
                executionResult = 1;
                string exceptionText = GetExceptionText(exception);
                d.SetData("exception", exceptionText);
            }

            d.SetData("execution_result", executionResult);
        }

        /// <summary>
        /// Backend request, unified API and HTTP channel exceptions are reported by message alone;
        /// any other type is prefixed with its full type name, e.g. a TimeoutException with message
        /// "x" gives "System.TimeoutException: x".
        /// </summary>
        private static string GetExceptionText(Exception e)
        {
            if (e is BackendRequestException || e is UnifiedApiException || e is HttpChannelException)
            {
                return e.Message;
            }

            return $"{e.GetType().FullName}: {e.Message}";
        }

        private static string GetBackendName(AuthenticationBackend e)
        {
            return e switch
            {
                AuthenticationBackend.Elite => "elite",
                AuthenticationBackend.Partner => "partner",
                _ => throw new InvalidOperationException(),
            };
        }

        private static string GetRoutesSourceName(VpnRoutesSource e)
        {
            return EnumFormatter<VpnRoutesSource>.ToString(e);
        }

        /// <summary>
        /// Converts the local protocol to the SDK enum and uses the string form of what FromCore
        /// returns; protocols outside the three mapped ones throw NotSupportedException.
        /// </summary>
        private static string GetProtocolName(Protocol e)
        {
            UnifiedSDK.Core.Model.Enums.Protocol sdkProtocol = e switch
            {
                Protocol.WireGuard => UnifiedSDK.Core.Model.Enums.Protocol.WireGuard,
                Protocol.OpenVpn => UnifiedSDK.Core.Model.Enums.Protocol.OpenVpn,
                Protocol.Hydra => UnifiedSDK.Core.Model.Enums.Protocol.Hydra,
                _ => throw new NotSupportedException(string.Format("Protocol {0} is not supported.", e)),
            };
            return sdkProtocol.FromCore().ToString();
        }

        /// <summary>
        /// Client errors map to execution_result 2 and server errors to 1; other values throw
        /// InvalidOperationException.
        /// </summary>
        private static int GetHttpExecutionResult(ErrorType e)
        {
            return e switch
            {
                ErrorType.Client => 2,
                ErrorType.Server => 1,
                _ => throw new InvalidOperationException(),
            };
        }

        /// <summary>
        /// Starts from generic failure values (http_success 0, execution_result 2, formatted text)
        /// and lets each recognised exception shape overwrite them, since SetData replaces existing
        /// keys. A plain exception with no matching type or inner exception therefore ends with
        /// execution_result 2 and http_success 0, while a unified API or backend request exception
        /// ends with 1.
        /// </summary>
        private static void SetOperationInvocationException(Exception e, OperationTrackingData o)
        {
            o.SetData("http_success", 0);
            o.SetData("execution_result", 2);
            o.SetData("exception", GetExceptionText(e));
            if (e is UnifiedApiException unifiedApiException)
            {
                // Written before UpdateExecutionResult, so this normalized resource is kept over
                // the request URI path, which that method writes only when backend_resource is
                // absent.
                o.SetData("backend_resource", Normalize(unifiedApiException.Resource));
                o.SetData("execution_result", 1);

                if (unifiedApiException.ResponseMetadata != null)
                {
                    UpdateExecutionResult(unifiedApiException.ResponseMetadata, o);
                }
            }

            if (e is BackendRequestException backendRequestException)
            {
                // Host, path, request ID and status are read only when both the response and its
                // metadata exist; execution_result becomes 1 either way.
                if (backendRequestException.BaseBackendResponse != null && backendRequestException.BaseBackendResponse.Metadata != null)
                {
                    o.SetData("backend_host", backendRequestException.BaseBackendResponse.Metadata.RequestUri.Host);
                    o.SetData("backend_resource", backendRequestException.BaseBackendResponse.Metadata.RequestUri.LocalPath);
                    o.SetData("id_mid", backendRequestException.BaseBackendResponse.Metadata.RequestId);

                    if (backendRequestException.BaseBackendResponse.Metadata.StatusCode != null)
                    {
                        o.SetData("http_success", (int)backendRequestException.BaseBackendResponse.Metadata.StatusCode);
                    }
                }

                o.SetData("execution_result", 1);
            }

            // Metadata from an inner or outer channel exception overwrites status, host and
            // execution time and sets execution_result to 1; when several apply, the last one
            // checked wins.
            if (e.InnerException is ApiChannelException apiChannelException && apiChannelException.ResponseMetadata != null)
            {
                UpdateExecutionResult(apiChannelException.ResponseMetadata, o);
            }

            if (e.InnerException is HttpChannelException inner && inner.ResponseMetadata != null)
            {
                UpdateExecutionResult(inner.ResponseMetadata, o);
            }

            if (e is HttpChannelException httpChannelException && httpChannelException.ResponseMetadata != null)
            {
                UpdateExecutionResult(httpChannelException.ResponseMetadata, o);
            }
        }

        /// <summary>
        /// Copies partner request and session identifiers from response metadata; both helpers skip
        /// null metadata, so callers may pass metadata that is absent.
        /// </summary>
        private static void UpdateMaybePartnerConnectionData(ResponseMetadata metadata, OperationTrackingData e)
        {
            SetIdMid(metadata, e);
            SetBackendSessionId(metadata, e);
        }

        /// <summary>
        /// Merges one backend call into its attempt's bag. Calls whose Tag is not an attempt ID are
        /// ignored; for tagged calls the attempt must already be begun or the lookup throws, and a
        /// null Address throws InvalidOperationException before anything is recorded.
        /// </summary>
        public void OperationInvoked(ApiOperationInvokedEventArgs e, bool useAddressLocalPathForEndpoint)
        {
            if (!(e.Tag is UnifiedAuthenticationAttemptID attemptId))
            {
                return;
            }

            OperationTrackingData d = this.GetOrCreateTrackingData(attemptId);

            if (e.Address is not null)
            {
                d.SetData("backend_host", e.Address.Host);
            }
            else
            {
                throw new InvalidOperationException();
            }

            // With the flag set the endpoint is the full URI path; otherwise the call's resource
            // is normalized to a dot prefix.
            if (useAddressLocalPathForEndpoint)
            {
                Uri address = e.Address ?? throw new InvalidOperationException();
                d.SetData("backend_resource", address.LocalPath);
            }
            else
            {
                d.SetData("backend_resource", Normalize(e.Resource));
            }

            if (e.Duration != null)
            {
                // This per-call duration, truncated to whole milliseconds, is kept over the
                // attempt stopwatch because InternalEndOperation fills execution_time only when it
                // is absent.
                d.SetData("execution_time", (long)e.Duration.Value.TotalMilliseconds);
            }

            if (e.StatusCode != null)
            {
                d.SetData("http_success", (int)e.StatusCode.Value);
            }

            UpdateMaybePartnerConnectionData(e.Metadata, d);
            SetPartnerConnectionResult(e.Exception, d);
        }

        public void BeginOperation(UnifiedAuthenticationAttemptID id)
        {
            lock (this.operationsById)
            {
                OperationTrackingData d = new OperationTrackingData();
                // id_call holds the string form of the ID value.
                d.SetData("id_call", id.Value.ToString());
                // Dictionary.Add throws ArgumentException if the same attempt ID is begun again
                // before it ends; the stopwatch restarts only after registration succeeds.
                this.operationsById.Add(id, d);
                d.DurationStopwatch.Restart();
            }
        }

        public void EndOperation(TrackingEventType eventType, UnifiedAuthenticationAttemptID id, Reason reason, AuthenticationBackend backend, VpnAuthenticationMethod? authenticationMethod, Exception exception, Protocol? protocol = null, string virtualLocation = null)
        {
            // Event and backend names are resolved before the entry is touched, so an unmapped
            // value throws and leaves the attempt registered.
            InternalEndOperation(GetEventName(eventType), id, reason, authenticationMethod, GetBackendName(backend), exception, protocol, virtualLocation);
        }

        /// <summary>
        /// Sends an event directly, with no registered attempt, carrying the error type's result
        /// code, the given text as the exception and the reason name.
        /// </summary>
        public void ReportGeneralError(TrackingEventType eventType, Reason reason, ErrorType errorType, string info, string virtualLocation = null)
        {
            var parameters = new Dictionary<string, object>(StringComparer.Ordinal);
            parameters["execution_result"] = GetHttpExecutionResult(errorType);
            parameters["exception"] = info;
            parameters["reason_text"] = reason.Name;

            if (virtualLocation != null)
            {
                parameters["city_node_id"] = virtualLocation;
            }

            this.eventTracker.Track(GetEventName(eventType), parameters);
        }

        /// <summary>
        /// Emits a vpn_routes event immediately; id_call here is the raw ID value, whereas
        /// BeginOperation stores its string form.
        /// </summary>
        public void ReportRoutesConfiguration(Reason reason, UnifiedAuthenticationAttemptID attemptID, Protocol protocol, VpnRoutesSource routesSource, string routesConfiguration)
        {
            if (routesConfiguration == null)
            {
                throw new ArgumentNullException(nameof(routesConfiguration));
            }
            var parameters = new Dictionary<string, object>(StringComparer.Ordinal);
            parameters["reason_text"] = reason.Name;
            parameters["routes"] = routesConfiguration;
            parameters["source"] = GetRoutesSourceName(routesSource);
            parameters["id_call"] = attemptID.Value;
            parameters["protocol"] = GetProtocolName(protocol);

            this.eventTracker.Track(GetEventName(TrackingEventType.VpnRoutes), parameters);
        }

        /// <summary>
        /// Finishes an attempt: adds backend, reason, method, protocol and location where given,
        /// records the exception, settles execution_time, tracks the bag and removes the entry so
        /// the ID can be begun again.
        /// </summary>
        private void InternalEndOperation(string e, UnifiedAuthenticationAttemptID o, Reason reason, VpnAuthenticationMethod? p, string backend, Exception exception, Protocol? protocol = null, string virtualLocation = null)
        {
            OperationTrackingData d = this.GetOrCreateTrackingData(o);

            d.SetData("backend_name", backend);

            if (reason != null)
            {
                d.SetData("reason_text", reason.Name);
            }

            if (p != null)
            {
                d.SetData("authentication_method", GetAuthenticationMethodName(p.Value));
            }

            if (protocol != null)
            {
                d.SetData("protocol", GetProtocolName(protocol.Value));
            }

            if (virtualLocation != null)
            {
                d.SetData("city_node_id", virtualLocation);
            }

            // If OperationInvoked already stored exception text for a failed call, that call's
            // details are kept and the end-of-attempt exception is not applied over them.
            bool exceptionAlreadyReported = d.HasData("exception");

            if (exception != null && !exceptionAlreadyReported)
            {
                SetOperationInvocationException(exception, d);
            }

            d.DurationStopwatch.Stop();

            // The stopwatch's elapsed milliseconds are used only when no backend call or response
            // metadata has already supplied a duration.
            if (!d.HasData("execution_time"))
            {
                d.SetData("execution_time", d.DurationStopwatch.ElapsedMilliseconds);
            }

            this.eventTracker.Track(e, d.ToPropertyBag());

            lock (this.operationsById)
            {
                this.operationsById.Remove(o);
            }
        }

        /// <summary>
        /// Only looks the entry up; an ID that was never begun, or has already ended, throws
        /// KeyNotFoundException.
        /// </summary>
        private OperationTrackingData GetOrCreateTrackingData(UnifiedAuthenticationAttemptID attemptId)
        {
            lock (this.operationsById)
            {
                OperationTrackingData trackingData = this.operationsById[attemptId];
                return trackingData;
            }
        }

        /// <summary>
        /// Applies response metadata over current values: status and host are replaced,
        /// backend_resource is written only if nothing set it earlier, execution_time becomes the
        /// response duration in whole milliseconds, and execution_result is set to 1 whatever the
        /// status code.
        /// </summary>
        private static void UpdateExecutionResult(ResponseMetadata metadata, OperationTrackingData data)
        {
            if (metadata.StatusCode != null)
            {
                data.SetData("http_success", (int)metadata.StatusCode.Value);
            }

            if (metadata.RequestUri != null)
            {
                data.SetData("backend_host", metadata.RequestUri.Host);

                if (!data.HasData("backend_resource"))
                {
                    data.SetData("backend_resource", metadata.RequestUri.LocalPath);
                }
            }

            data.SetData("execution_time", (long)metadata.Duration.TotalMilliseconds);

            data.SetData("execution_result", 1);

            UpdateMaybePartnerConnectionData(metadata, data);
        }

        /// <summary>
        /// Copies the partner request ID into id_mid; nothing is written when metadata is null or
        /// lacks the property.
        /// </summary>
        internal static void SetIdMid(ResponseMetadata metadata, OperationTrackingData trackingData)
        {
            if (metadata is not null && metadata.Properties.TryGetValue(PartnerBackendRequestMetadataProviderBase.PropertyIdMid, out var value))
            {
                trackingData.SetData("id_mid", value);
            }
        }

        /// <summary>
        /// Same pattern for the partner session ID, stored as id_status_backend.
        /// </summary>
        internal static void SetBackendSessionId(ResponseMetadata metadata, OperationTrackingData trackingData)
        {
            if (metadata is not null && metadata.Properties.TryGetValue(PartnerBackendRequestMetadataProviderBase.PropertySessionId, out var value))
            {
                trackingData.SetData("id_status_backend", value);
            }
        }
    }
}
