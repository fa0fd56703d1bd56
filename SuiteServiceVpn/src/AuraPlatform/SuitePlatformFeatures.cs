/*
 * Holds the one VPN feature descriptor, built from the name "Vpn", that the event factory and
 * tracker plugin report.
 */
using Suite.Service.AuraPlatform;

namespace Suite.Service.Vpn.AuraPlatform
{
    internal static class SuitePlatformFeatures
    {
        public static readonly SuiteFeature Vpn = new("Vpn");
    }
}
