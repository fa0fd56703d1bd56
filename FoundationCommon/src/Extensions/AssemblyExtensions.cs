using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Foundation.Annotations;

namespace Foundation.Common.Extensions
{
    /// <summary>
    /// Reads product information from assemblies and version resources.
    /// </summary>
    public static class AssemblyExtensions
    {
        /// <summary>
        /// The version given when an assembly states no product version.
        /// </summary>
        public static readonly Version UndefinedVersion = new Version(0, 0, 0);

        /// <summary>
        /// Gets the product name of the assembly, or <see langword="null"/> when it states none.
        /// </summary>
        public static string? GetProductName([NotNull] this Assembly assembly)
        {
            Check.NotNull(assembly, nameof(assembly));

            return assembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product;
        }

        /// <summary>
        /// Gets the product version of the assembly as major.minor.build, or
        /// <see cref="UndefinedVersion"/> when it states none.
        /// </summary>
        public static Version GetProductVersionShort([NotNull] this Assembly assembly)
        {
            var version = GetProductVersion(assembly);
            return version == null ? UndefinedVersion : version.ToShort();
        }

        /// <summary>
        /// Gets the release (the fourth part) of the product version of the assembly, or 0 when it states none.
        /// </summary>
        public static int GetProductRelease([NotNull] this Assembly assembly)
        {
            var version = GetProductVersion(assembly);
            return version == null || version.Revision < 0 ? 0 : version.Revision;
        }

        /// <summary>
        /// Gets the product version of a version resource without what follows the numbers
        /// (for example "4.8.4110.0" from "4.8.4110.0 built by: NET48REL1").
        /// </summary>
        public static string GetPureProductVersion([NotNull] this FileVersionInfo fileVersionInfo)
        {
            Check.NotNull(fileVersionInfo, nameof(fileVersionInfo));

            return LeadingVersion(fileVersionInfo.ProductVersion ?? string.Empty);
        }

        /// <summary>
        /// Gets the version as major.minor.build.
        /// </summary>
        public static Version ToShort([NotNull] this Version version)
        {
            Check.NotNull(version, nameof(version));

            return new Version(version.Major, version.Minor, Math.Max(version.Build, 0));
        }

        /// <summary>
        /// Packs major.minor.build into one number, three digits each for minor and build
        /// (for example 24.5.12 gives 24005012).
        /// </summary>
        public static int ToAppVersionInt32([NotNull] this Version version)
        {
            Check.NotNull(version, nameof(version));

            return checked(version.Major * 1000000 + version.Minor * 1000 + Math.Max(version.Build, 0));
        }

        private static Version? GetProductVersion(Assembly assembly)
        {
            Check.NotNull(assembly, nameof(assembly));

            var text = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion
                       ?? assembly.GetCustomAttribute<AssemblyFileVersionAttribute>()?.Version;

            return Version.TryParse(LeadingVersion(text ?? string.Empty), out var version) ? version : null;
        }

        private static string LeadingVersion(string text)
        {
            var trimmed = text.Trim();
            var length = trimmed.TakeWhile(c => char.IsDigit(c) || c == '.').Count();
            return trimmed.Substring(0, length).TrimEnd('.');
        }
    }
}
