/*
 * Supplies the online scan timeout: a positive TimeSpan quirk override if one is set, otherwise a
 * fixed 30-second default.
 */
using System;
using Foundation.AuraPlatform;
using Foundation.Common.Debugging;
using Foundation.Networking;
using Microsoft.Extensions.Logging;

namespace Calvotor.Aura.Scanner.OnDemandScan
{
    internal class OnDemandSettings : IOnDemandSettings
    {
        private static readonly TimeSpan _defaultOnlineScanTimeout = TimeSpan.FromSeconds(30);

        public TimeSpan OnlineScanTimeout
        {
            get
            {
                var timeout = Quirks.Instance["/av/scanning"]["builtIn"].Get<TimeSpan>("fk9A08qJS0u1BmliO1CFdA")
                    .Value;
                // A zero or negative override, such as TimeSpan.Zero, gives the 30-second default.
                return timeout > TimeSpan.Zero ? timeout : _defaultOnlineScanTimeout;
            }
        }
    }
}
