using System.Runtime.InteropServices;

namespace Foundation.Common.Networking
{
    /// <summary>
    /// The resolver cache of the Windows DNS client.
    /// </summary>
    public static class DnsCache
    {
        /// <summary>
        /// Drops every cached name resolution, so the next lookups go to the DNS servers.
        /// </summary>
        public static bool Clear() => DnsFlushResolverCache();

        [DllImport("dnsapi.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DnsFlushResolverCache();
    }
}
