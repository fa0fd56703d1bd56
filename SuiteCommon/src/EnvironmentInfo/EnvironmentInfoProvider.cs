/*
 * Takes a one-time snapshot of host details when the object is built: OS version, a bitness label,
 * host name, device type and the OperatingSystem object. All values except the last are read
 * through IsolatedGetOrDefault, which runs a getter and returns a default if it throws. One
 * failing probe therefore never stops construction. The properties return only the stored fields
 * and never read the environment again.
 */
using System;
using System.Net;
using Foundation.Common.Power;

namespace Suite.Common.EnvironmentInfo
{
    /// <summary>
    /// Object for Environmental information
    /// </summary>
    public sealed class EnvironmentInfoProvider : IEnvironmentInfoProvider
    {
        private readonly string m_osVersion;
        private readonly string m_os;
        private readonly string m_machineName;
        private readonly DeviceType m_deviceType;
        private readonly OperatingSystem m_operatingSystem;

        /// <summary>
        /// Constructor
        /// </summary>
        public EnvironmentInfoProvider()
        {
            // ToString(3) keeps major.minor.build, so version 10.0.19045.0 becomes "10.0.19045".
            m_osVersion = IsolatedGetOrDefault(() => Environment.OSVersion.Version.ToString(3), string.Empty);
            m_os = IsolatedGetOrDefault(() => Environment.Is64BitOperatingSystem ? Ksqb2U3tl4wwhm2Ww77.RuTEsWvJPcMy6jLO3I4("s!l`e\u0001f>") : Ksqb2U3tl4wwhm2Ww77.RuTEsWvJPcMy6jLO3I4("rw?u:(."), string.Empty);
            m_machineName = IsolatedGetOrDefault(() => Dns.GetHostName(), string.Empty);
            // A lid present means Laptop, otherwise Desktop. Unknown is used only if the power
            // query throws.
            m_deviceType = IsolatedGetOrDefault(() => new PowerCapabilities().LidPresent ? DeviceType.Laptop : DeviceType.Desktop, DeviceType.Unknown);
            // Read directly, without isolation. Platform is derived from this stored object.
            m_operatingSystem = Environment.OSVersion;
        }
        /// <inheritdoc/>
        public string OsVersion => m_osVersion;

        /// <inheritdoc/>
        public string Os => m_os;

        /// <inheritdoc/>
        public string MachineName => m_machineName;

        /// <inheritdoc/>
        public DeviceType DeviceType => m_deviceType;

        /// <inheritdoc/>
        public PlatformID Platform => m_operatingSystem.Platform;

        /// <inheritdoc/>
        public OperatingSystem OperatingSystem => m_operatingSystem;
        /// <summary>
        /// Every exception type is swallowed, so a getter that fails cannot be told apart from one
        /// that returned the default value.
        /// </summary>
        private static T IsolatedGetOrDefault<T>(Func<T> getter, T defaultValue)
        {
            try
            {
                return getter();
            }
            catch (Exception)
            {
            }
            return defaultValue;
        }
    }
}
