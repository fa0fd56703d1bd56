using System;
using Foundation.Backend.Common;
using Foundation.Common;
using Foundation.Common.Rpc.Authentication.Vpn;
using Foundation.Vpn;
using Protocol = Foundation.Vpn.Identity.Protocol;

namespace Foundation.UnifiedAuthentication.Tracking
{
    /// <summary>
    /// Tracks authentication attempts: BeginOperation, the backend calls made, then EndOperation.
    /// </summary>
    public interface IUnifiedAuthenticationTrackingService
    {
        /// <summary>
        /// The flag picks backend_resource. It is either the address path, for example
        /// "/api/auth/jwt", or the resource with a leading dot, for example ".auth/jwt".
        /// </summary>
        void OperationInvoked(ApiOperationInvokedEventArgs e, bool useAddressLocalPathForEndpoint);

        void BeginOperation(UnifiedAuthenticationAttemptID id);

        /// <summary>
        /// The id must have been passed to BeginOperation and not ended yet. Afterwards the id is
        /// free again.
        /// </summary>
        void EndOperation(TrackingEventType eventType, UnifiedAuthenticationAttemptID id, Reason reason, AuthenticationBackend backend, VpnAuthenticationMethod? authenticationMethod, Exception exception, Protocol? protocol = null, string virtualLocation = null);

        /// <summary>
        /// Needs no attempt, so it can report failures that happen before BeginOperation.
        /// </summary>
        void ReportGeneralError(TrackingEventType eventType, Reason reason, ErrorType errorType, string info, string virtualLocation = null);

        void ReportRoutesConfiguration(Reason reason, UnifiedAuthenticationAttemptID attemptID, Protocol protocol, VpnRoutesSource routesSource, string routesConfiguration);
    }
}
