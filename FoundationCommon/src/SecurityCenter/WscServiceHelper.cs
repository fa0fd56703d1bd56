using System;
using System.Linq;
using System.ServiceProcess;

namespace Foundation.Common.SecurityCenter
{
    public static class WscServiceHelper
    {
        /// <summary>
        /// Checked once per process, and the listed exceptions count as unsupported. Lazy caches
        /// any other exception and rethrows it on every read.
        /// </summary>
        private static readonly Lazy<bool> s_isWscSupported = new Lazy<bool>(() =>
        {
            try
            {
                return ServiceController.GetServices().Any(s => string.Equals(s.ServiceName, SecurityCenterHelper.ServiceName, StringComparison.OrdinalIgnoreCase));
            }
            catch (Exception e) when (e is InvalidOperationException || e is System.ComponentModel.Win32Exception || e is PlatformNotSupportedException || e is NotImplementedException)
            {
                return false;
            }
        });

        /// <summary>
        /// True when the system has the Security Center service (client editions of Windows).
        /// </summary>
        public static bool IsWscSupported => s_isWscSupported.Value;
    }
}
