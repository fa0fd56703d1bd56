/*
 * Logs a failed VPN connection attempt and always ends by throwing a VpnException that carries the
 * same message.
 */
namespace Foundation.UnifiedAuthentication.Vpn
{
    using Foundation.Vpn;
    using NLog;
    using System.Linq;
    using ILogger = NLog.ILogger;
    internal class VpnConnectionErrorReportingService : IVpnConnectionErrorReportingService
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        public void ReportInvalidConnectionAttemptError(ConnectionDiagnostics connectionDiagnostics)
        {
            string message = null;
            if (connectionDiagnostics is not null)
            {
                var errorMessages = connectionDiagnostics.ErrorMessages;
                if (errorMessages.Any())
                {
                    // Messages are joined with a comma and space, e.g. "a" and "b" give "a, b".
                    message = string.Join(", ", errorMessages);
                }
            }
            // Null diagnostics or an empty message list fall back to a fixed generic message.
            if (message is null)
            {
                message = "An error occurred while connecting the VPN:\n";
            }
            Logger.Error(message);
            throw new VpnException(message);
        }
    }
}
