using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using Foundation.Annotations;

namespace Foundation.Common.Networking
{
    /// <summary>
    /// An IP network in CIDR form: a prefix address and the number of leading bits that count.
    /// Two prefixes are equal when address and length are equal.
    /// </summary>
    [Serializable]
    public sealed class IPNetworkPrefix : IEquatable<IPNetworkPrefix>
    {
        public IPNetworkPrefix([NotNull] IPAddress prefix, int prefixLength)
        {
            Check.NotNull(prefix, nameof(prefix));
            var maximumLength = prefix.AddressFamily == AddressFamily.InterNetwork ? 32 : 128;
            Check.InRange(ref prefixLength, 0, maximumLength, nameof(prefixLength));

            Prefix = prefix;
            PrefixLength = prefixLength;
        }

        public IPAddress Prefix { get; }

        public int PrefixLength { get; }

        /// <summary>
        /// The prefix that holds only the given address (/32 for IPv4, /128 for IPv6); null for a
        /// null address.
        /// </summary>
        public static IPNetworkPrefix CreateDirect(IPAddress address)
        {
            if (address == null)
            {
                return null;
            }

            return new IPNetworkPrefix(address, address.AddressFamily == AddressFamily.InterNetwork ? 32 : 128);
        }

        public bool Equals(IPNetworkPrefix other)
        {
            return other != null && PrefixLength == other.PrefixLength && Prefix.Equals(other.Prefix);
        }

        public override bool Equals(object obj) => Equals(obj as IPNetworkPrefix);

        public override int GetHashCode() => (Prefix.GetHashCode() * 397) ^ PrefixLength;

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0}/{1}", Prefix, PrefixLength);
    }
}
