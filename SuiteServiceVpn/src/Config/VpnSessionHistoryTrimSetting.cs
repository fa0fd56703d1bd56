/*
 * Supplies fixed session history trim values, a depth of 30 days and an interval of one hour;
 * nothing is read from configuration, so changing them means editing the constructor.
 */
using System;


namespace Suite.Service.Vpn.Config
{
    internal sealed class VpnSessionHistoryTrimSetting : IVpnSessionHistoryTrimSetting
    {
        public TimeSpan HistoryDepth => _historyDepth;

        public TimeSpan TrimInterval => _trimInterval;

        public VpnSessionHistoryTrimSetting()
        {
            _historyDepth = TimeSpan.FromDays(30);
            _trimInterval = TimeSpan.FromHours(1);
        }

        private readonly TimeSpan _historyDepth;
        private readonly TimeSpan _trimInterval;
    }
}
