using System;
using System.Runtime.Serialization;
using Foundation.Annotations;

namespace Foundation.Vpn
{
    /// <summary>
    /// A virtual location the VPN connects to, named by its code; the empty code stands for the
    /// fastest location.
    /// </summary>
    [DataContract]
    [Serializable]
    public sealed class VpnLocation : IEquatable<VpnLocation>
    {
        /// <summary>
        /// The code is stored as given; case is ignored only when comparing and hashing.
        /// </summary>
        public VpnLocation([NotNull] string code)
        {
            Check.NotNull(code, nameof(code));

            Code = code;
        }

        [DataMember]
        public string Code { get; private set; }

        public bool Equals(VpnLocation other) => other is not null && string.Equals(Code, other.Code, StringComparison.OrdinalIgnoreCase);

        public override bool Equals(object obj) => Equals(obj as VpnLocation);

        /// <summary>
        /// Hashes with the same ignore-case comparer as Equals, so "us" and "US" stay equal in sets
        /// and dictionaries. The null guard covers a Code left unset when deserialization skips the
        /// constructor.
        /// </summary>
        public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(Code ?? string.Empty);

        public override string ToString() => Code;

        public static bool operator ==(VpnLocation left, VpnLocation right) => left is null ? right is null : left.Equals(right);

        public static bool operator !=(VpnLocation left, VpnLocation right) => !(left == right);
    }
}
