/*
 * Exposes two time spans for session history: how deep it reaches and how often it is trimmed.
 */
using System;

namespace Suite.Service.Vpn.Config
{
    internal interface IVpnSessionHistoryTrimSetting
    {
        TimeSpan HistoryDepth { get; }

        TimeSpan TrimInterval { get; }
    }
}
