using System;

namespace Calvotor.PackageManager
{
    /// <summary>
    /// One entry of the package list the update server gives: a package's name, its version and
    /// where to download it.
    /// </summary>
    public sealed class Package
    {
        public string Name { get; set; }

        public Version Version { get; set; }

        public Uri Link { get; set; }

        /// <summary>
        /// Package names match case-insensitively, as installers are found by name.
        /// </summary>
        public bool MatchName(string name) => string.Equals(Name, name, StringComparison.OrdinalIgnoreCase);

        public override string ToString() => $"{Name} v{Version}";
    }
}
