using System.Runtime.InteropServices;

namespace Foundation.Common.Runtime
{
    /// <summary>
    /// Facts about the running operating system.
    /// </summary>
    public static class OsVersion
    {
        /// <summary>
        /// The processor architecture of the operating system, such as "x64" or "Arm64".
        /// </summary>
        public static string Architecture => RuntimeInformation.OSArchitecture.ToString();
    }
}
