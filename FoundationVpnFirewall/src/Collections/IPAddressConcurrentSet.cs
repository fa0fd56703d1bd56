/*
 * Guards a HashSet of IP addresses with a lock on the set itself, so Contains, Add and Remove from
 * several threads never overlap.
 */
using System.Collections.Generic;
using System.Net;

namespace Foundation.Vpn.Firewall.Collections
{
    internal sealed class IPAddressConcurrentSet
    {
        private readonly HashSet<IPAddress> _addresses = new HashSet<IPAddress>();


        public bool Contains(IPAddress value)
        {
            lock (_addresses)
            {
                return _addresses.Contains(value);
            }
        }

        /// <summary>
        /// Add and Remove return the HashSet result: false for a duplicate add or for removing an
        /// address that is not present.
        /// </summary>
        public bool Add(IPAddress value)
        {
            lock (_addresses)
            {
                return _addresses.Add(value);
            }
        }

        public bool Remove(IPAddress value)
        {
            lock (_addresses)
            {
                return _addresses.Remove(value);
            }
        }
    }
}
