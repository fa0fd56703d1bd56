/*
 * Reads the native processor architecture, the OS version with its service pack, and whether the
 * product type is server, once in the constructor, and exposes them as read-only properties.
 */
using Calvotor.Sdk.Setup.Actions.Interop;
using System;
using System.Runtime.InteropServices;

namespace Calvotor.Sdk.Setup.Actions.Runtime
{
    public class OsVersion : IOsVersion
    {
        public OsVersion()
        {
            var systemInfo = new NativeMethods.SYSTEM_INFO();
            // GetNativeSystemInfo reports the machine's own architecture, so a 32-bit process on
            // 64-bit Windows still sees AMD64 or ARM64.
            NativeMethods.GetNativeSystemInfo(ref systemInfo);
            Architecture = Map(systemInfo.wProcessorArchitecture);

            // RtlGetVersion requires the size field to be filled in before the call.
            var systemVersion = new NativeMethods.OsVersionInfoEx
            {
                OsVersionInfoSize = (uint)Marshal.SizeOf(typeof(NativeMethods.OsVersionInfoEx)),
                CsdVersion = string.Empty,
            };
            var ntStatus = NativeMethods.RtlGetVersion(ref systemVersion);
            // Zero means success; any other status is converted and thrown as an exception, so
            // construction fails rather than reporting a partial version.
            if (ntStatus != 0)
            {
                throw Marshal.GetExceptionForHR(NativeMethods.RtlNtStatusToDosError(ntStatus));
            }

            // The build number becomes the third component, so major 10, minor 0 and build 19045
            // give 10.0.19045.
            Version = new Version((int)systemVersion.MajorVersion, (int)systemVersion.MinorVersion, (int)systemVersion.BuildNumber);
            ServicePackVersion = new Version((int)systemVersion.ServicePackMajor, (int)systemVersion.ServicePackMinor);
            IsWindowsServer = systemVersion.ProductType == NativeMethods.VersionNt.Server;
        }

        public OsArchitecture Architecture { get; }

        public Version Version { get; }

        public Version ServicePackVersion { get; }

        public bool IsWindowsServer { get; }

        /// <summary>
        /// Any architecture value not listed throws ArgumentOutOfRangeException, which also aborts
        /// construction.
        /// </summary>
        private static OsArchitecture Map(NativeMethods.PROCESSOR_ARCHITECTURE source)
        {
            return source switch
            {
                NativeMethods.PROCESSOR_ARCHITECTURE.INTEL => OsArchitecture.X86,
                NativeMethods.PROCESSOR_ARCHITECTURE.ARM => OsArchitecture.ARM,
                NativeMethods.PROCESSOR_ARCHITECTURE.IA64 => OsArchitecture.IA64,
                NativeMethods.PROCESSOR_ARCHITECTURE.AMD64 => OsArchitecture.AMD64,
                NativeMethods.PROCESSOR_ARCHITECTURE.ARM64 => OsArchitecture.ARM64,
                NativeMethods.PROCESSOR_ARCHITECTURE.UNKNOWN => OsArchitecture.Unknown,
                _ => throw new ArgumentOutOfRangeException(nameof(source), source, "Unsupported os architecture."),
            };
        }
    }
}
