/*
 * Reports the active VPN session's info, which may be null. It raises one event when that info
 * changes and another that carries the completed session.
 */
using System;
using Foundation.Common;
using Suite.Common.Vpn.Statistics;

namespace Suite.Service.Vpn.Statistics
{
    internal interface IVpnActiveSessionInfoService
    {
        VpnSessionInfo? ActiveSessionInfo { get; }

        event EventHandler ActiveSessionInfoChanged;

        event ValueEventHandler<VpnSessionInfo> SessionCompleted;
    }
}
