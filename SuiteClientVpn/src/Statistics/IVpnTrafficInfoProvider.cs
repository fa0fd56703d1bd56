using System.Collections.Generic;
using System.ComponentModel;
using Foundation.Vpn;
using Foundation.Vpn.BandwidthLimit;

namespace Suite.Client.Vpn.Statistics
{
    /// <summary>
    /// Provides information about VPN Traffic.
    /// </summary>
    public interface IVpnTrafficInfoProvider : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets a <see cref="UserTrafficStatistics"/> about VPN traffic.
        /// </summary>
        IEnumerable<UserTrafficStatistics> Traffic { get; }
    }
}
