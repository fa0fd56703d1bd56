/*
 * Holds string constants that name individual experiments by their kebab-case keys.
 */
namespace App.Common.Sdk.ServiceDiscovery.Experiments
{
    public static class ExperimentsKeys
    {
        public const string VpnConnectFailedReport = "vpn-connect-failed-report";
        public const string UpdateTrace = "update-trace";
    }
}
