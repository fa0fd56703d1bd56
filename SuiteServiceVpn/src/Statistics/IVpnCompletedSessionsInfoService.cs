/*
 * Exposes the completed VPN session records, with an event raised when that collection changes.
 */
using System;
using System.Collections.Generic;
using Suite.Common.Vpn.Statistics;

namespace Suite.Service.Vpn.Statistics
{
    internal interface IVpnCompletedSessionsInfoService
    {
        IEnumerable<VpnSessionInfo> Sessions { get; }

        event EventHandler SessionsChanged;
    }
}
