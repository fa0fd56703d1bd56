/*
 * Exposes a read-write flag for securing wireless connections.
 */
namespace Suite.Service.Vpn.Settings
{
    public interface IVpnSettingsService
    {
        bool SecureWirelessConnections { get; set; }
    }
}
