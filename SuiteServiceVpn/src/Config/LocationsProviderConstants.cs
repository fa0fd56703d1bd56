/*
 * Holds the file name used for stored VPN sessions.
 */
namespace Suite.Service.Vpn.Config
{
    internal static class LocationsProviderConstants
    {
        public const string SessionsFileName = "sessions.dat";
    }
}
