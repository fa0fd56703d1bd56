using System;
using Foundation.Annotations;

namespace Foundation.ServiceDiscovery
{
    /// <summary>
    ///     • Names a section of the remote configuration; two keys are equal when their names are.
    /// </summary>
    [Serializable]
    public sealed class SectionKey : IEquatable<SectionKey>
    {
        /// <summary>
        ///     • The key with no name; stands for "every section" in a refresh request.
        /// </summary>
        public static readonly SectionKey None = new SectionKey(string.Empty);

        private SectionKey(string sectionName)
        {
            SectionName = sectionName;
        }

        /// <summary>
        ///     • The name the section has on the wire.
        /// </summary>
        public string SectionName { get; }

        /// <summary>
        ///     • Returns the key of the section with the specified name.
        /// </summary>
        public static SectionKey ToSectionKey([NotNull] string sectionName)
        {
            Check.NotNull(sectionName, nameof(sectionName));

            return sectionName.Length == 0 ? None : new SectionKey(sectionName);
        }

        public static explicit operator SectionKey(string sectionName) => ToSectionKey(sectionName);

        public static bool operator ==(SectionKey? left, SectionKey? right) => Equals(left, right);

        public static bool operator !=(SectionKey? left, SectionKey? right) => !Equals(left, right);

        public bool Equals(SectionKey? other) => other is not null && string.Equals(SectionName, other.SectionName, StringComparison.Ordinal);

        public override bool Equals(object? obj) => obj is SectionKey other && Equals(other);

        public override int GetHashCode() => StringComparer.Ordinal.GetHashCode(SectionName);

        public override string ToString() => SectionName;
    }
}
