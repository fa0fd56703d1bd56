/*
 * Enumerates the ways a tun/tap interface is set up; Unknown is value zero, so it is the default.
 */
namespace Foundation.ServiceDiscovery.Configuration.IfConfig {
    public enum TunTapSetupMethod
    {
        Unknown,
        DHCP,
        Static,
    }
}
