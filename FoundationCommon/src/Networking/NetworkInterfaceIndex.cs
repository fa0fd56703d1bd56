using System;
using System.Globalization;

namespace Foundation.Common.Networking
{
    /// <summary>
    /// The index the IP stack gives a network interface (NET_IFINDEX). Zero is no interface; one is
    /// the loopback interface.
    /// </summary>
    [Serializable]
    public readonly struct NetworkInterfaceIndex : IEquatable<NetworkInterfaceIndex>
    {
        public static readonly NetworkInterfaceIndex Unknown = new NetworkInterfaceIndex(0);

        public static readonly NetworkInterfaceIndex Loopback = new NetworkInterfaceIndex(1);

        /// <summary>
        /// default(NetworkInterfaceIndex) equals Unknown, since the field is zero.
        /// </summary>
        private readonly uint value;

        public NetworkInterfaceIndex(uint value)
        {
            this.value = value;
        }

        public uint Value => value;

        public bool Equals(NetworkInterfaceIndex other) => value == other.value;

        public override bool Equals(object obj) => obj is NetworkInterfaceIndex other && Equals(other);

        public override int GetHashCode() => value.GetHashCode();

        public override string ToString() => value.ToString(CultureInfo.InvariantCulture);

        public static bool operator ==(NetworkInterfaceIndex left, NetworkInterfaceIndex right) => left.Equals(right);

        public static bool operator !=(NetworkInterfaceIndex left, NetworkInterfaceIndex right) => !left.Equals(right);

        /// <summary>
        /// Negative values wrap: -1 gives Value 4294967295, and converting back to int gives -1
        /// again.
        /// </summary>
        public static explicit operator NetworkInterfaceIndex(int value) => new NetworkInterfaceIndex(unchecked((uint)value));

        public static explicit operator NetworkInterfaceIndex(uint value) => new NetworkInterfaceIndex(value);

        /// <summary>
        /// Only the low 32 bits are kept: 4294967297L gives 1, which is Loopback.
        /// </summary>
        public static explicit operator NetworkInterfaceIndex(long value) => new NetworkInterfaceIndex(unchecked((uint)value));

        public static explicit operator int(NetworkInterfaceIndex index) => unchecked((int)index.value);

        public static explicit operator uint(NetworkInterfaceIndex index) => index.value;

        /// <summary>
        /// Never negative: Value 4294967295 gives 4294967295L, where the int conversion gives -1.
        /// </summary>
        public static explicit operator long(NetworkInterfaceIndex index) => index.value;
    }
}
