/*
 * Describes installed MSI packages and locates the shared package cache folder. An MsiPackage
 * groups a project code and an upgrade code with the product codes installed under them, the
 * product codes they depend on, and the cache paths holding their installers. The record is
 * immutable except that PackageCachePath can be replaced through a with-expression. Its ToString
 * prints the collections as comma-joined lists rather than type names.
 */
namespace Foundation.SystemInstallation.Msi
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Text;

    public sealed record MsiPackage
    {
        public MsiPackage(
            Guid projectCode,
            Guid installationUpgradeCode,
            IReadOnlyCollection<Guid> installationProductCode,
            IReadOnlyCollection<Guid> dependencyInstallationProductCode,
            IReadOnlyCollection<string> packageCachePath)
        {
            ProjectCode = projectCode;
            InstallationUpgradeCode = installationUpgradeCode;
            InstallationProductCode = installationProductCode;
            DependencyInstallationProductCode = dependencyInstallationProductCode;
            PackageCachePath = packageCachePath;
        }

        public Guid ProjectCode { get; }

        public Guid InstallationUpgradeCode { get; }

        public IReadOnlyCollection<Guid> InstallationProductCode { get; }

        public IReadOnlyCollection<Guid> DependencyInstallationProductCode { get; }

        /// <summary>
        /// Because of init, a copy with different cache paths can be made with a with-expression
        /// while every other value is kept.
        /// </summary>
        public IReadOnlyCollection<string> PackageCachePath { get; init; }

        /// <summary>
        /// PrintMembers always returns true, so a space is always added before the closing brace.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append(nameof(MsiPackage) + " " + "{");
            if (this.PrintMembers(sb))
            {
                sb.Append(' ');
            }

            sb.Append('}');
            return sb.ToString();
        }

        /// <summary>
        /// Each collection is joined with ", " and followed by a trailing ", ", so two product
        /// codes print as "InstallationProductCode = g1, g2, " and an empty collection prints as
        /// "InstallationProductCode = , ".
        /// </summary>
        [SuppressMessage("Usage", "CA1806:Do not ignore method results", Justification = "<Pending>")]
        private bool PrintMembers(StringBuilder builder)
        {
            builder.Append($"{nameof(ProjectCode)} = {ProjectCode}");
            builder.Append($"{nameof(InstallationUpgradeCode)} = {InstallationUpgradeCode}");
            builder.Append($"{nameof(InstallationProductCode)} = " + string.Join(", ", InstallationProductCode) + ", ");
            builder.Append($"{nameof(DependencyInstallationProductCode)} = " + string.Join(", ", DependencyInstallationProductCode) + ", ");
            builder.Append($"{nameof(PackageCachePath)} = " + string.Join(", ", PackageCachePath) + ", ");
            return true;
        }
    }
}
