/*
 * Supplies a fixed 30-day history depth, the age past which ActivityManager drops entries.
 */
using System;

namespace Suite.Service.Av.Activity
{
    internal class ActivitySettings : IActivitySettings
    {
        private readonly TimeSpan _historyDepth;

        public TimeSpan HistoryDepth => _historyDepth;

        public ActivitySettings()
        {
            _historyDepth = TimeSpan.FromDays(30);
        }
    }
}
