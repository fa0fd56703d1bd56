using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;

namespace Foundation.Common.Networking
{
    /// <summary>
    /// Finds and enables network adapters through the system's device inventory (WMI
    /// Win32_NetworkAdapter).
    /// </summary>
    public static class NetworkAdapterManager
    {
        private const string Query = "SELECT Name, ServiceName, Index, NetEnabled FROM Win32_NetworkAdapter";

        public static async IAsyncEnumerable<NetworkAdapter> EnumerateNetworkAdapters([EnumeratorCancellation] CancellationToken cancellationToken)
        {
            // The query blocks, so it runs on the thread pool. The token only stops a query not
            // yet started, and later stops the yielding between adapters.
            var adapters = await Task.Run(() => Select(Query), cancellationToken).ConfigureAwait(false);
            foreach (var adapter in adapters)
            {
                cancellationToken.ThrowIfCancellationRequested();
                yield return adapter;
            }
        }

        /// <summary>
        /// The first adapter running on the named driver service; null when there is none.
        /// </summary>
        public static Task<NetworkAdapter> GetNetworkAdapterByServiceName(string serviceName)
        {
            // Service names compare without case; a null serviceName matches only adapters whose
            // ServiceName is null.
            return Task.Run(() => Select(Query).FirstOrDefault(adapter => string.Equals(adapter.ServiceName, serviceName, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// Enables the adapter when it is disabled and returns it as the inventory shows it
        /// afterwards.
        /// </summary>
        public static Task<NetworkAdapter> EnsureNetworkAdapterEnabled([NotNull] NetworkAdapter adapter)
        {
            Check.NotNull(adapter, nameof(adapter));

            return Task.Run(() =>
            {
                // Without an index the adapter cannot be looked up, so it comes back unchanged.
                if (adapter.Enabled || !adapter.Index.HasValue)
                {
                    return adapter;
                }

                // Formatted in invariant culture so the number in the WMI query never takes
                // culture-specific separators.
                var query = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} WHERE Index = {1}", Query, adapter.Index.Value);
                using (var searcher = new ManagementObjectSearcher(query))
                using (var results = searcher.Get())
                {
                    foreach (ManagementObject item in results)
                    {
                        using (item)
                        {
                            item.InvokeMethod("Enable", null);
                        }
                    }
                }

                // Read again to report the new state; if the adapter is gone by then, the argument
                // comes back as it was.
                return Select(query).FirstOrDefault() ?? adapter;
            });
        }

        private static List<NetworkAdapter> Select(string query)
        {
            var adapters = new List<NetworkAdapter>();
            using (var searcher = new ManagementObjectSearcher(query))
            using (var results = searcher.Get())
            {
                foreach (ManagementBaseObject item in results)
                {
                    using (item)
                    {
                        // Index may be absent and comes back boxed as some integer type, hence
                        // Convert rather than a cast.
                        var index = item["Index"];
                        // A missing or non-boolean NetEnabled counts as disabled.
                        adapters.Add(new NetworkAdapter(
                            item["Name"] as string,
                            item["ServiceName"] as string,
                            index != null ? Convert.ToInt64(index, System.Globalization.CultureInfo.InvariantCulture) : (long?)null,
                            item["NetEnabled"] is bool enabled && enabled));
                    }
                }
            }

            return adapters;
        }
    }
}
