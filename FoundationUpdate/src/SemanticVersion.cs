using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace Foundation.Update
{
    /// <summary>
    /// A major.minor.patch version.
    /// </summary>
    [DataContract]
    public sealed class SemanticVersion : IComparable<SemanticVersion>, IEquatable<SemanticVersion>
    {
        /// <summary>
        /// No range check: negative parts are accepted, as TryParse's failure value shows.
        /// </summary>
        public SemanticVersion(int major, int minor, int patch)
        {
            Major = major;
            Minor = minor;
            Patch = patch;
        }

        [DataMember]
        public int Major { get; private set; }

        [DataMember]
        public int Minor { get; private set; }

        [DataMember]
        public int Patch { get; private set; }

        /// <summary>
        /// Reads "1.2.3"; a fourth part, as in assembly versions, is ignored.
        /// </summary>
        public static bool TryParse(string? text, out SemanticVersion version)
        {
            // Assigned before parsing so the out value is set even on failure.
            version = new SemanticVersion(-1, -1, -1);
            if (!Version.TryParse(text, out var parsed))
            {
                return false;
            }

            version = new SemanticVersion(parsed.Major, parsed.Minor, Math.Max(parsed.Build, 0));
            return true;
        }

        public int CompareTo(SemanticVersion? other)
        {
            if (other is null)
            {
                // Any version sorts after null.
                return 1;
            }

            var result = Major.CompareTo(other.Major);
            if (result == 0)
            {
                result = Minor.CompareTo(other.Minor);
            }

            return result == 0 ? Patch.CompareTo(other.Patch) : result;
        }

        /// <summary>
        /// Same rule as CompareTo, so equal versions also hash alike below.
        /// </summary>
        public bool Equals(SemanticVersion? other) => other is not null && CompareTo(other) == 0;

        public override bool Equals(object? obj) => obj is SemanticVersion other && Equals(other);

        public override int GetHashCode() => (Major * 397 ^ Minor) * 397 ^ Patch;

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}", Major, Minor, Patch);
    }
}
