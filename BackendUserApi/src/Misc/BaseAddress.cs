/*
 * Holds a backend URI with the IP addresses that its host resolves to. ResolveIfNecessary fills
 * the list once, on demand, and then returns the same instance, so callers can chain the call.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;

namespace Backend.UserApi.Misc
{
    internal class BaseAddress
    {
        internal Uri Address { get; set; }
        internal System.Collections.Generic.List<IPAddress> IPAddress { get; set; }

        internal bool IsResolved => IPAddress != null && IPAddress.Count > 0;

        internal BaseAddress ResolveIfNecessary()
        {
            if (!IsResolved)
            {
                // DNS results are pinged in parallel and only those answering within 1000 ms are
                // kept. If none answer, the list stays empty and the next call resolves again.
                IPAddress = Dns.GetHostEntry(Address.Host).AddressList.AsParallel().Where(x => IsIpAddressAvailable(x))
                    .ToList();
            }
            return this;
        }

        /// <summary>
        /// Any exception from Ping counts as unreachable.
        /// </summary>
        private static bool IsIpAddressAvailable(IPAddress address)
        {
            try
            {
                using (var p = new Ping())
                    return p.Send(address, 1000).Status == IPStatus.Success;
            }

            catch
            {
                return false;
            }
        }
    }
}
