using System.ComponentModel;
using Suite.Common.Vpn.Statistics;

namespace Suite.Client.Vpn.Statistics
{
    /// <summary>
    /// Provides information about current VPN session.
    /// </summary>
    public interface IActiveSessionInfoProvider : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets a current session info.
        /// </summary>
        VpnSessionInfo SessionInfo { get; }
    }
}
