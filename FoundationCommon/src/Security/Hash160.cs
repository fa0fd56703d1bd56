using System;
using System.Globalization;
using System.Text;
using Foundation.Annotations;

namespace Foundation.Common.Security
{
    /// <summary>
    /// A 160-bit hash value (SHA-1), compared by value.
    /// </summary>
    public readonly struct Hash160 : IEquatable<Hash160>
    {
        private readonly ulong _part1;
        private readonly ulong _part2;
        private readonly uint _part3;

        public Hash160(byte[] hash)
        {
            Check.NotNull(hash, nameof(hash));
            if (hash.Length != 20)
            {
                throw new ArgumentException("A 160-bit hash has 20 bytes.", nameof(hash));
            }

            // Machine byte order. ToArray writes the parts back in the same order, so the 20 bytes
            // round-trip on one machine.
            _part1 = BitConverter.ToUInt64(hash, 0);
            _part2 = BitConverter.ToUInt64(hash, 8);
            _part3 = BitConverter.ToUInt32(hash, 16);
        }

        public byte[] ToArray()
        {
            var result = new byte[20];
            Buffer.BlockCopy(BitConverter.GetBytes(_part1), 0, result, 0, 8);
            Buffer.BlockCopy(BitConverter.GetBytes(_part2), 0, result, 8, 8);
            Buffer.BlockCopy(BitConverter.GetBytes(_part3), 0, result, 16, 4);
            return result;
        }

        /// <summary>
        /// The first 128 bits as a GUID.
        /// </summary>
        public Guid ToGuid()
        {
            var bytes = new byte[16];
            // Takes bytes 0..15. The Guid constructor reads its first three fields little-endian,
            // so bytes 00 01 02 03 04 05 06 07 give a GUID beginning 03020100-0504-0706.
            Buffer.BlockCopy(ToArray(), 0, bytes, 0, 16);
            return new Guid(bytes);
        }

        public bool Equals(Hash160 other) => _part1 == other._part1 && _part2 == other._part2 && _part3 == other._part3;

        public override bool Equals(object? obj) => obj is Hash160 other && Equals(other);

        public override int GetHashCode() => _part1.GetHashCode() ^ _part2.GetHashCode() ^ (int)_part3;

        public override string ToString()
        {
            var builder = new StringBuilder(40);
            foreach (var b in ToArray())
            {
                // Gives 40 lowercase hex digits in byte order.
                builder.Append(b.ToString("x2", CultureInfo.InvariantCulture));
            }

            return builder.ToString();
        }

        public static bool operator ==(Hash160 left, Hash160 right) => left.Equals(right);

        public static bool operator !=(Hash160 left, Hash160 right) => !left.Equals(right);
    }
}
