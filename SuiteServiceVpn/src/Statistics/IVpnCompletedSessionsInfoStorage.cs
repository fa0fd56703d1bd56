/*
 * Loads completed VPN session records as a sequence and saves a given sequence of them in one
 * call.
 */
using System.Collections.Generic;
using Suite.Common.Vpn.Statistics;

namespace Suite.Service.Vpn.Statistics
{
    internal interface IVpnCompletedSessionsInfoStorage
    {
        IEnumerable<VpnSessionInfo> LoadSessions();

        void SaveSessions(IEnumerable<VpnSessionInfo> sessions);
    }
}
