using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace Foundation.Common
{
    /// <summary>
    /// A share of a whole, kept as a normalized value where 0 is nothing and 1 is all.
    /// </summary>
    [DataContract]
    public struct Percentage : IEquatable<Percentage>, IComparable<Percentage>
    {
        /// <summary>
        /// Nothing done.
        /// </summary>
        public static readonly Percentage Zero = new Percentage(0.0);

        /// <summary>
        /// All done.
        /// </summary>
        public static readonly Percentage Completed = new Percentage(1.0);

        [DataMember(Name = "Normalized")]
        private double _normalized;

        private Percentage(double normalized)
        {
            _normalized = normalized;
        }

        /// <summary>
        /// Gets the value between 0 and 1.
        /// </summary>
        public double Normalized => _normalized;

        /// <summary>
        /// Gets the value in percents, between 0 and 100.
        /// </summary>
        public double Value => _normalized * 100.0;

        /// <summary>
        /// Creates a percentage from a value in percents; values outside 0..100 are clamped.
        /// </summary>
        public static Percentage FromPercents(double percents) => FromNormalized(percents / 100.0);

        /// <summary>
        /// Creates a percentage from a value between 0 and 1; values outside are clamped and
        /// NaN counts as 0.
        /// </summary>
        public static Percentage FromNormalized(double normalized)
        {
            if (double.IsNaN(normalized) || normalized < 0.0)
                return Zero;
            if (normalized > 1.0)
                return Completed;
            return new Percentage(normalized);
        }

        public static Percentage operator -(Percentage left, Percentage right) => FromNormalized(left._normalized - right._normalized);

        public static bool operator ==(Percentage left, Percentage right) => left.Equals(right);

        public static bool operator !=(Percentage left, Percentage right) => !left.Equals(right);

        public static bool operator <(Percentage left, Percentage right) => left._normalized < right._normalized;

        public static bool operator >(Percentage left, Percentage right) => left._normalized > right._normalized;

        public bool Equals(Percentage other) => _normalized.Equals(other._normalized);

        public override bool Equals(object? obj) => obj is Percentage other && Equals(other);

        public override int GetHashCode() => _normalized.GetHashCode();

        public int CompareTo(Percentage other) => _normalized.CompareTo(other._normalized);

        public override string ToString() => Value.ToString("0.##", CultureInfo.InvariantCulture) + "%";
    }
}
