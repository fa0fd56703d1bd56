using Foundation.Common.Collections;
using Suite.Common.Vpn.Statistics;

namespace Suite.Client.Vpn.Statistics
{
    /// <summary>
    /// Provides information about completed VPN sessions.
    /// </summary>
    public interface ICompletedSessionsInfoProvider
    {
        /// <summary>
        /// Gets a collection of all completed VPN sessions.
        /// </summary>
        IObservableReadOnlyCollection<VpnSessionInfo> Sessions { get; }
    }
}
