using System.ComponentModel;

namespace Suite.Client.Vpn.Settings
{
    /// <summary>
    /// Indicates networking security settings.
    /// </summary>
    public interface INetworkSecuritySettings : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets a value that indicates whether VPN should be connected on wireless network connections
        /// that are not secure.
        /// </summary>
        /// <remarks>
        /// On Desktop this property determines whether VPN connection in suspended or not on insecure wireless network connections.
        /// </remarks>
        bool SecureWirelessConnections { get; set; }
    }
}
