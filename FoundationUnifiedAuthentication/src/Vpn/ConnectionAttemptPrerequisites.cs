using System;
using System.Net;
using System.Threading.Tasks;
using Foundation.Backend.UnifiedSdk.NodeDiscovery;
using Foundation.Common;
using Foundation.UnifiedAuthentication.Settings;
using Foundation.Vpn;
using Protocol = Foundation.Vpn.Identity.Protocol;

namespace Foundation.UnifiedAuthentication.Vpn
{
    /// <summary>
    /// Decides whether an attempt can connect through the partner (unified) backend, and with what.
    /// </summary>
    public interface IUnifiedConnectionAttemptPrerequisitesService
    {
        Task<ConnectionAttemptPrerequisitesResult> GetConnectionAttemptPrerequisites(
            IUnifiedAuthenticationSettings settings,
            VpnOptions options,
            Reason reason,
            Guid attemptID,
            ConnectionDiagnostics connectionDiagnostics,
            Protocol protocol,
            bool unifiedProtocolEnabled);
    }

    /// <summary>
    /// Reports an attempt that cannot connect, with what its diagnostics gathered.
    /// </summary>
    public interface IVpnConnectionErrorReportingService
    {
        void ReportInvalidConnectionAttemptError(ConnectionDiagnostics connectionDiagnostics);
    }

    /// <summary>
    /// What an attempt is created with: backend mode, carrier, routes source, the nodes found, the
    /// login for them and the partner token.
    /// </summary>
    public sealed record ConnectionAttemptCreationParameters(
        VpnBackendMode BackendMode,
        string CarrierId,
        VpnRoutesSource RoutesSource,
        VpnNodeDiscoveryResultBase NodeDiscoveryResult,
        NetworkCredential Credentials,
        string PartnerAccessToken);

    public sealed record ConnectionAttemptPrerequisitesResult(bool UnifiedConnectionPossible, ConnectionAttemptCreationParameters Parameters)
    {
        public static readonly ConnectionAttemptPrerequisitesResult UnifiedConnectionNotPossible = new ConnectionAttemptPrerequisitesResult(false, null);
    }
}
