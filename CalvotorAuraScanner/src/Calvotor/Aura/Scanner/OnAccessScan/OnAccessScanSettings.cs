/*
 * Supplies on-access scan settings from the OnAccessScan section of Quirks.Instance, replacing
 * values of zero or less with built-in defaults. No property caches its value, so each get reads
 * the configuration again and sees any change made since.
 */
using System;

using Foundation.Common.Debugging;
using Foundation.Common.Processor;

namespace Calvotor.Aura.Scanner.OnAccessScan
{
    internal class OnAccessScanSettings
        : IOnAccessScanSettings
    {
        /// <summary>
        /// Fallback intervals, used when the configured interval is zero or negative.
        /// </summary>
        private static readonly TimeSpan DefaultRescanDelay = TimeSpan.FromSeconds(1);
        private static readonly TimeSpan DefaultCallbackTimeout = TimeSpan.FromMinutes(2);
        private static readonly TimeSpan DefaultOnlineImmediateScanTimeout = TimeSpan.FromSeconds(2);
        private static readonly TimeSpan DefaultOnlineDeferredScanTimeout = TimeSpan.FromSeconds(30);
        private static readonly TimeSpan DefaultOnlineRansomwareScanTimeout = TimeSpan.FromSeconds(30);

        /// <summary>
        /// A missing (null) value counts as enabled, so ransomware scanning is on unless set to
        /// false.
        /// </summary>
        public bool EnableRansomware => Quirks.Instance["OnAccessScan"]["EnableRansomware"].Get<bool?>().Value.GetValueOrDefault(true);

        public int DriverCommunicationThreadsCount
        {
            get
            {
                // A configured value of zero or less falls back to six threads.
                int configValue = Quirks.Instance["OnAccessScan"]["DriverCommunicationThreadsCount"].Get<int>().Value;

                return configValue > 0
                    ? configValue
                    : 6;
            }
        }

        public int DeferredScanningThreadsCount
        {
            get
            {
                // With no positive setting, this uses half the efficiency cores on a hybrid
                // processor or half of all cores otherwise, never below one. For example, 8 cores
                // give 4, while a single core gives 0, which is raised to 1.
                int configValue = Quirks.Instance["OnAccessScan"]["DeferredScanningThreadsCount"].Get<int>().Value;

                return configValue > 0
                    ? configValue
                    : Math.Max(1, (ProcessorInfo.IsHybrid ? ProcessorInfo.ECoresCount : ProcessorInfo.CoresCount) / 2);
            }
        }

        public int RansomwareScanningThreadsCount
        {
            get
            {
                // Falls back to one thread when the value is not positive.
                int configValue = Quirks.Instance["OnAccessScan"]["RansomwareScanningThreadsCount"].Get<int>().Value;

                return configValue > 0
                    ? configValue
                    : 1;
            }
        }

        public TimeSpan RescanDelay
        {
            get
            {
                // Each interval below follows the same rule: a positive value is used, and
                // anything else, including TimeSpan.Zero, gives the matching default, here 1
                // second.
                TimeSpan configValue = Quirks.Instance["OnAccessScan"]["RescanDelay"].Get<TimeSpan>().Value;

                return configValue > TimeSpan.Zero ? configValue : DefaultRescanDelay;
            }
        }

        public TimeSpan CallbackTimeout
        {
            get
            {
                TimeSpan configValue = Quirks.Instance["OnAccessScan"]["CallbackTimeout"].Get<TimeSpan>().Value;

                return configValue > TimeSpan.Zero ? configValue : DefaultCallbackTimeout;
            }
        }

        public TimeSpan OnlineImmediateScanTimeout
        {
            get
            {
                // Falls back to 2 seconds, shorter than the 30-second deferred and ransomware
                // defaults.
                TimeSpan configValue = Quirks.Instance["OnAccessScan"]["OnlineImmediateScanTimeout"].Get<TimeSpan>().Value;

                return configValue > TimeSpan.Zero ? configValue : DefaultOnlineImmediateScanTimeout;
            }
        }

        public TimeSpan OnlineDeferredScanTimeout
        {
            get
            {
                TimeSpan configValue = Quirks.Instance["OnAccessScan"]["OnlineDeferredScanTimeout"].Get<TimeSpan>().Value;

                return configValue > TimeSpan.Zero ? configValue : DefaultOnlineDeferredScanTimeout;
            }
        }

        public TimeSpan OnlineRansomwareScanTimeout
        {
            get
            {
                TimeSpan configValue = Quirks.Instance["OnAccessScan"]["OnlineRansomwareScanTimeout"].Get<TimeSpan>().Value;

                return configValue > TimeSpan.Zero ? configValue : DefaultOnlineRansomwareScanTimeout;
            }
        }
    }
}
