/*
 * Exposes two paths: the VPN common data folder and the sessions file.
 */
namespace Suite.Service.Vpn.Config
{
    internal interface ILocationsProvider
    {
        string VpnCommonDataPath { get; }

        string SessionsFile { get; }
    }
}
